using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;

/// <summary>
/// Rule engine over game JSON: conditions ("where") are checked and ability bonuses applied against
/// a play node, with operands resolved as paths into that node or as literals.
/// </summary>
public class Trait
{
	private enum eType { Float, Int, Bool, String }

    /** @fn public static bool CheckWhere(JSONClass play, JSONClass whereList)
    @brief where를 만족하는지 체크합니다.
    @param play 대상 json가 포함되어있는 json(기준json)
    @param whereList where json
    @return where에 포함된 조건이 만족되고 있는 여부
    */
	public static bool CheckWhere( JSONClass play, JSONClass whereList ) {
		// Every key must pass (AND); an empty whereList returns true.
		foreach( KeyValuePair<string,JSONNode> keyValue in whereList.Dict ) {
			// A key whose value is not an array casts to null and fails the check.
			if( !OperationArray( play, keyValue.Key, keyValue.Value as JSONArray ) ) {
				return false;
			}
		}
		return true;
	}

    /** @fn public static void ApplyAbility(JSONClass play, JSONArray ability)
    @brief ability에 어빌리티를 가한다.
    @param play 능력치 json
    @param ability ability json
    */
	public static void ApplyAbility( JSONClass play, JSONArray ability ) {
        int abilityCount = ability.Count;
        // Ability is a flat list of pairs: [path, addend, path, addend, ...]; an odd count reads
        // past the end.
        for(int i = 0; i < abilityCount; i += 2) {
            string abiKey = ability[0 + i].Value;
            object abiValue = GetKey2Object(play, abiKey);
		    object addValue = GetValue2Object( play, ability[1 + i] );

            // A container target gets the addend added to every child, e.g. [1,2] plus 3 becomes
            // [4,5].
            if(abiValue.GetType() == typeof(JSONClass) || abiValue.GetType() == typeof(JSONArray)) {
                JSONNode arrayJson = (JSONNode)abiValue;
                for(int j = -1; ++j < arrayJson.Count; ) {
					if(addValue.GetType() == typeof(float)) {
						arrayJson[j].AsFloat = arrayJson[j].AsFloat + (float)addValue;
					} else {
						arrayJson[j].AsInt = arrayJson[j].AsInt + (int)addValue;
					}
                }
            } else {
                // Float wins over int, so int 5 plus float 0.5 is stored as 5.5; bool or string
                // operands are written back unchanged as the addend.
                switch(GetType(abiValue.GetType(), addValue.GetType())) {
				case eType.Float:
					addValue = DMData.toFloat(abiValue) + DMData.toFloat(addValue);
					break;
				case eType.Int:
					addValue = DMData.toInt(abiValue) + DMData.toInt(addValue);
					break;
				}
				Tables.SetData( play, abiKey, addValue.ToString() );
            }
        }
	}

	/// <summary>
	/// Precedence float &gt; int &gt; bool &gt; string: either side being float makes the
	/// comparison float.
	/// </summary>
	private static eType GetType( System.Type type1, System.Type type2 ) {
		if( type1 == typeof(float) || type2 == typeof(float) ) {
			return eType.Float;
		} else if( type1 == typeof(int) || type2 == typeof(int) ) {
			return eType.Int;
		} else if( type1 == typeof(bool) || type2 == typeof(bool) ) {
			return eType.Bool;
		}

		return eType.String;
	}
	
    /** @fn private static bool OperationArray(JSONClass play, string key, JSONArray where)
    @brief where을 만족하는지 체크합니다.
    @param play 키가 key인 JSON
    @param key 대상 json key
    @param where where json
    @return where에 포함된 조건이 만족되고 있는 여부
    */
	private static bool OperationArray( JSONClass play, string key, JSONArray where ) {
		if( where == null ) {
			return false;
		}
		
		object des = GetKey2Object( play, key );
		// morning 같은 리스트 경우
		if( des.GetType() == typeof(JSONClass) || des.GetType() == typeof(JSONArray) ) {
			// A list-valued target matches if any one element satisfies the condition (OR).
			foreach( JSONNode child in ((JSONNode)des).Childs ) {
				// 하나라도 만족하면 참
				if( Operation( play, DMData.String2Object(child.Value), where ) ) {
					return true;
				}
			}
			return false;
		}
		return Operation( play, des, where );
	}

    /** @fn private static bool Operation(JSONClass play, object des, JSONArray where)
    @brief where을 만족하는지 체크합니다.
    @param play 모든 데이터쏙하는 JSON
    @param des 판별 기준 시점
    @param where where json
    @return where에 포함된 조건이 만족되고 있는 여부
    */
	private static bool Operation( JSONClass play, object des, JSONArray where ) {
		// Layout is [operator, operand, operand, ...]; the operator is read from index 0 and
		// operands from index 1 onward.
		string operation = where[0].Value;
		int count = where.Count; 
		// Operands are ORed: the first one that satisfies the operator returns true; an
		// operator-only array returns false.
		for(int i = 0; ++i < count; ) {
			object src = GetValue2Object( play, where[i] );
			switch( GetType( des.GetType(), src.GetType() ) ) {
				case eType.Float: if( OperationFloat( des, src, operation ) ) return true; break;
				case eType.Int: if( OperationInt( des, src, operation ) ) return true; break;
				case eType.Bool: if( OperationBool( des, src, operation ) ) return true; break;
				case eType.String: if( OperationString( des, src, operation ) ) return true; break;
			}
		}
		return false;
	}

    /** @fn private static bool OperationFloat(object obj1, object obj2, string oper)
    @brief float값 비교 연산입니다.
    @param obj1 연산 기준 객체
    @param obj2 where 조건 객체
    @param oper 연산 종류. where json을 이용해야함
    @return oper 조건에 부합하는가
    */
	private static bool OperationFloat( object obj1, object obj2, string oper ) {
		float operand1 = DMData.toFloat( obj1 );
		float operand2 = DMData.toFloat( obj2 );

        // Unknown operators fail rather than throw; exact float equality is used.
        if(oper == "equal")
            return operand1 == operand2;
        else if(oper == "greaterThan")
            return operand1 > operand2;
        else if(oper == "lessThan")
            return operand1 < operand2;
		return false;
	}

    /** @fn private static bool OperationInt(object obj1, object obj2, string oper)
    @brief int값 비교 연산입니다.
    @param obj1 연산 기준 객체
    @param obj2 where 조건 객체
    @param oper 연산 종류. where json을 이용해야함
    @return oper 조건에 부합하는가
    */
	private static bool OperationInt( object obj1, object obj2, string oper ) {
		int operand1 = DMData.toInt( obj1 );
		int operand2 = DMData.toInt( obj2 );
		
		if(oper == "equal")
			return operand1 == operand2;
		else if(oper == "greaterThan")
			return operand1 > operand2;
		else if(oper == "lessThan")
			return operand1 < operand2;
		return false;
	}

    /** @fn private static bool OperationBool(object obj1, object obj2, string oper)
    @brief bool값 비교 연산입니다.
    @param obj1 연산 기준 객체
    @param obj2 where 조건 객체
    @param oper 연산 종류. where json을 이용해야함
    @return oper 조건에 부합하는가
    */
	private static bool OperationBool( object obj1, object obj2, string oper ) {
		bool operand1 = DMData.toBool( obj1 );
		bool operand2 = DMData.toBool( obj2 );
		
		// Only "equal" is defined for bools.
		if(oper == "equal")
			return operand1 == operand2;
		return false;
	}

    /** @fn private static bool OperationString(object obj1, object obj2, string oper)
    @brief string값 비교 연산입니다.
    @param obj1 연산 기준 객체
    @param obj2 where 조건 객체
    @param oper 연산 종류. where json을 이용해야함
    @return oper 조건에 부합하는가
    */
	private static bool OperationString( object obj1, object obj2, string oper ) {		
		// Strings compare by text, so both sides go through ToString.
		if(oper == "equal")
			return obj1.ToString() == obj2.ToString();
		return false;
	}

    /** @fn private static object GetValue2Object(JSONClass play, JSONNode node) 
    @brief node의 Value에 해당하는 객체를 가져옵니다.
    @param play 키가 key인 JSON
    @param node value가 key인 JSON Node
    @return key에 해당하는 객체. 배열 일 경우 연산하여 보여줍니다.
    */	
	private static object GetValue2Object( JSONClass play, JSONNode node ) {
		// A 3-element array computes a + b * c, e.g. [10, 2, 3] gives 16; the type comes from b
		// and c only, so non-numeric b and c yield an empty string.
		if( node.GetType() == typeof(JSONArray) ) {
			object obj1 = GetKey2Object( play, node[0].Value );
			object obj2 = GetKey2Object( play, node[1].Value );
			object obj3 = GetKey2Object( play, node[2].Value );
			switch( GetType(obj2.GetType(), obj3.GetType() ) ) {
				case eType.Float: return DMData.toFloat(obj1) + DMData.toFloat(obj2) * DMData.toFloat(obj3);
				case eType.Int: return DMData.toInt(obj1) + DMData.toInt(obj2) * DMData.toInt(obj3);
				default: return string.Empty;
			}
		}
		return GetKey2Object( play, node.Value );
	}

    /** @fn private static object GetKey2Object(JSONClass play, string key)
    @brief key에 해당하는 객체를 가져옵니다.
    @param play 키가 key인 JSON
    @param key 객체 key
    @return key에 해당하는 객체
    */
	private static object GetKey2Object( JSONClass play, string key ) {
		JSONNode pathNode = Tables.GetData( key, play as JSONNode );
		// Containers are returned as nodes; a leaf yields its converted value, and a path that
		// does not resolve falls back to parsing the key itself as a literal.
		return pathNode != null && pathNode.GetType() != typeof(JSONData) ? pathNode : DMData.String2Object( pathNode == null ? key : pathNode.Value );
	}
}
