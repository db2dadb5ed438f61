/*
 * Enters a dungeon. The type comes from the dungeonType integer unless the selected object's name
 * matches one of the known dungeon names. Entry is refused with a system message while the stage
 * is marked clear.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class dungeonEnter : FsmStateAction
	{
        [RequiredField]
        public FsmInt dungeonType;

        [RequiredField]
        public FsmGameObject selectObj;

        [RequiredField]
        public FsmBool freeEnter;

        public override void Reset()
        {
            selectObj = null;

            freeEnter = false;
        }

        public override void OnEnter()
        {
            // The integer is cast first, so an unmatched or absent object name leaves it as the
            // fallback type.
            dungeonManager.EDUNGEONTYPE type = (dungeonManager.EDUNGEONTYPE)dungeonType.Value;
            // Name matching runs only when an object is selected and the integer is not negative;
            // otherwise the raw cast stands.
            if(selectObj.Value != null && dungeonType.Value >= 0)
            {
                switch (selectObj.Value.name)
                {
                    case "stoneDestroy":
                        type = dungeonManager.EDUNGEONTYPE.stoneDestroy;
                        break;

                    case "stoneDefence":
                        type = dungeonManager.EDUNGEONTYPE.stoneDefence;
                        break;

                    case "animalDungeon":
                        type = dungeonManager.EDUNGEONTYPE.animal;
                        break;

                    case "religiousBodyDungeon":
                        type = dungeonManager.EDUNGEONTYPE.religiousBody;
                        break;

                    case "indieDungeon":
                        type = dungeonManager.EDUNGEONTYPE.indie;
                        break;
                }
            }

            // A cleared stage shows the dungeonEnterFail text for one second and enters nothing.
            if (gameMgr.instance.isStageClear == true)
            {
                gameMgr.instance.systemMessage(
                    stringMgr.instance.getJsonToStringData("dungeonEnterFail"), 1.0f);
                Finish();
                return;
            }

            dungeonManager.instance.dungeonEnter(
                type, freeEnter.Value, false);

            Finish();
		}
	}
}
