/*
 * Moves the camera horizontally to follow a chosen character, glides to a new target when the
 * target changes, and applies a decaying random shake. cameraTargetChange picks the target from
 * gameMgr's player pool, falling back to the monster pool, and raises a flag that LateUpdate turns
 * into the startCameraMoving glide. While a glide or startFormerCameraMoving runs, LateUpdate
 * places the camera at xPosition; otherwise it uses the target's x plus a side-dependent offset.
 * LateUpdate does not position the camera while a shake is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class followCam : MonoBehaviour
{
	public 	Transform				camTransform;

	public 	float 					shake			= 0f;
	public	float 					shakeAmount 	= 10f;
	public	float 					decreaseFactor 	= 1f;

	public static followCam	instance = null;

	private bool					_targetChange		= false;
	private bool					_formerStart		= false;

	Vector3							originalPos;

	private Vector3					startPos;

	private GameObject				targetObj			= null;

	private GameObject				_dieTargetObj		= null;

	private	characterCtrl			_targetCtrl;

	private	bool					_moveCamera			= false;
	private	float					xPosition			= 0;

	void Awake()
	{
		instance = this;

		if(camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
	}
	
	void OnEnable()
	{
		// startPos is the position setStartPos returns to. originalPos is the shake centre until
		// setCameraShake replaces it.
		originalPos = camTransform.localPosition;
		startPos = camTransform.localPosition;
	}

	public	void	setStoneDefencePos(Vector3 pos)
	{
		camTransform.localPosition = pos;

		if (targetObj != null)
		{
			targetObj.transform.localPosition = pos;
		}

		// Stopping by name works because LateUpdate starts the glide by name. Clearing both flags
		// keeps LateUpdate from restarting the glide.
		StopCoroutine("startCameraMoving");

		_moveCamera = false;
		_targetChange = false;
	}

	public	void	setStartPos()
	{
		camTransform.localPosition = startPos;
		
		StopCoroutine("startCameraMoving");
		
		_moveCamera = false;
		_targetChange = false;
	}

	void Start()
	{
		
	}

	void Update()
	{
		if (shake > 0f) 
		{
			// x stays at originalPos.x, so the shake moves the view only vertically and in depth.
			// With decreaseFactor 1, a shake of 0.2 lasts about 0.2 seconds.
			Vector3 jittered = (originalPos + Random.insideUnitSphere * shakeAmount);
			camTransform.localPosition = new Vector3(originalPos.x, jittered.y, jittered.z);
			shake -= Time.deltaTime * decreaseFactor;
		} 
		else 
		{
			shake = 0f;
		}
	}

	/// <summary>
	/// Rejects null and any name containing gargoyle. It also rejects the object just reported
	/// dying, but clears _dieTargetObj on that first match, so the object is skipped only once.
	/// </summary>
	private	bool		camFllowTarget(GameObject item)
	{
		if(item != null)
		{
			if (item == _dieTargetObj)
			{
				_dieTargetObj = null;

				return false;
			}

			if (item.name.Contains("gargoyle"))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		return false;
	}

	public	void cameraTargetChange(GameObject dieObj)
	{
		_dieTargetObj = dieObj;

		// If there was no target yet, the first player candidate is stored here. It then equals
		// obj and the method returns below without a glide, so the camera snaps straight to it.
		GameObject obj = gameMgr.instance.playerPool.Find(camFllowTarget);

		if (targetObj == null)
		{
			targetObj = obj;
		}

		if (obj == null)
		{
			obj = gameMgr.instance.monsterPool.Find(camFllowTarget);
		}

		if (obj != null)
		{
			_targetCtrl = obj.GetComponent<characterCtrl>();
		}

		if (targetObj == obj)
		{
			return;
		}

		targetObj = obj;

		// The glide starts from the camera's current x.
		xPosition = this.transform.localPosition.x;

		_targetChange = true;

		_moveCamera = false;
	}

	void LateUpdate()
	{
		if (targetObj != null && _moveCamera == false && _targetChange == true)
		{
			_targetChange = false;
			_moveCamera = true;
			StopCoroutine("startCameraMoving");
			StartCoroutine("startCameraMoving");
		}

		if (camTransform != null && targetObj != null && shake <= 0)
		{
			float offsetX;

			float	offset = -70f;

			// Player-side types look 70 units to the right. With no characterCtrl recorded, the
			// -70 default applies.
			if (_targetCtrl)
			{
				switch (_targetCtrl._cType)
				{
				case characterCtrl.ECHARACTERTYPE.player:
				case characterCtrl.ECHARACTERTYPE.fellow:
				case characterCtrl.ECHARACTERTYPE.playerPotal:
					offset = 70f;
					break;
				default:
					break;
				}
			}

			if (_moveCamera == true || _formerStart == true)
			{
				offsetX = xPosition;
			}
			else
			{
				offsetX = (targetObj.transform.localPosition.x + offset);
			}

			// Only x follows the target. y comes from gameMgr.offsetY every frame, and z comes
			// from originalPos.
			Vector3 pos = new Vector3(offsetX, 0 + gameMgr.instance.offsetY, originalPos.z);

			camTransform.localPosition = pos; 
		}
	}

	/// <summary>
	/// Steps 15 units toward the target's follow point per wait (at least one frame), the point
	/// LateUpdate then keeps, and ends on reaching it. While targetObj is null it keeps waiting.
	/// </summary>
	private	IEnumerator startCameraMoving()
	{
		// For example, with xPosition 100 and a follow point of 140, x goes 115, 130, 145 and the
		// glide stops. LateUpdate then places the camera at 140.
		float movingSpeed = 15.0f;

		while(true)
		{
			yield return new WaitForSeconds(0.01f);

			if (targetObj)
			{
				float targetPositionX = targetObj.transform.localPosition.x;
				// The follow offset of LateUpdate: 70 right of a player-side target, 70 left of any other.
				characterCtrl.ECHARACTERTYPE type = _targetCtrl ? _targetCtrl._cType : characterCtrl.ECHARACTERTYPE.enemy;
				targetPositionX += (type == characterCtrl.ECHARACTERTYPE.player || type == characterCtrl.ECHARACTERTYPE.fellow || type == characterCtrl.ECHARACTERTYPE.playerPotal) ? 70f : -70f;

				if (targetPositionX > xPosition)
				{
					xPosition += movingSpeed;

					if (targetPositionX <= xPosition)
					{
						_moveCamera = false;

						yield break;
					}
				} 
				else 
				{
					xPosition -= movingSpeed;

					if (targetPositionX >= xPosition)
					{
						_moveCamera = false;

						yield break;
					}
				}
			}
		}
	}

	public	void	startFormer()
	{
		StartCoroutine(startFormerCameraMoving());
	}

	private	IEnumerator startFormerCameraMoving()
	{
		// This glides from the player's x to 70 units right of it, at 4 units per wait, after a
		// 1.2 s delay. Both waits are divided by gameSpeed, so at speed 2 the delay is 0.6 s.
		// Covering 70 units takes 18 steps (72 ≥ 70).
		float characterXPosition = gameMgr.instance.playerCharacterObj.transform.localPosition.x;

		_formerStart = true;

		float movingSpeed = 4.0f;

		float targetPositionX = characterXPosition + 70.0f;

		xPosition = characterXPosition;

		yield return new WaitForSeconds(1.2f / gameMgr.instance.gameSpeed);

		while(true)
		{
			yield return new WaitForSeconds(0.01f / gameMgr.instance.gameSpeed);
			
			if (targetObj)
			{
				if (targetPositionX > xPosition)
				{
					xPosition += movingSpeed;

					if (targetPositionX <= xPosition)
					{
						_formerStart = false;

						yield break;
					}
				}
			}
		}
	}

	public	void	setCameraShake(float cameraShake)
	{
		// Recentring on the current position makes a new shake start from wherever the camera is.
		originalPos = camTransform.localPosition;
		shake = cameraShake;
	}
}
