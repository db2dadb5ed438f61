/*
 * Stores a large whole number as a list of base-10^18 limbs, least significant first, where an
 * empty list reads as zero. It converts to and from decimal strings and gives a short
 * letter-suffixed form, addition, subtraction, two leading-digit multiplications and an
 * approximate ratio. Each operation reads this number's limbs and returns a new list, which the
 * operators place into a fresh instance through setNumUnit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class numUnitAlphabet {

	public numUnitAlphabet() //default constructor
	{
	}
	public numUnitAlphabet(string str)
	{
		setStringToNum(str);
	}

	~numUnitAlphabet()
	{
		numUnitList.Clear();
		numUnitList = null;
	}
	void Awake()
	{
	}
	void Start()
	{
	}

	/// <summary>
	/// An empty list is zero: getNumToString then gives "0" and IsZero gives true.
	/// </summary>
	public void setZero()
	{
		numUnitList.Clear();
	}
	/// <summary>
	/// Returns the live list. Because plus and minus pad the list they are given with zeros,
	/// passing another number's getNumUnit lengthens that number's list.
	/// </summary>
	public List<long> getNumUnit()
	{
		return numUnitList;
	}
	public bool IsZero()
	{
		for(int i = 0;i < numUnitList.Count;i++)
		{
			if(numUnitList[i] > 0)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Keeps the leading 1 to 3 digits plus one more digit, then adds a letter for each group of
	/// three digits left out. For "1234567": 7 % 3 = 1, so the front is "1" and the next digit "2";
	/// alphabetType is (7-1)/3 = 2, and (2-1)%26+65 is 'B', giving "1.2B". "123" gives "123.0".
	/// </summary>
	public string getAlphabetStr()
	{
		string suffix = string.Empty;
		
		string numStr = getNumToString();
		int numStrLen = numStr.Length;
		int alphabetStart = 0;
		
		alphabetStart = numStrLen % 3;
		if(alphabetStart == 0)
		{
			alphabetStart = 3;
		}
		
		string preFirstNum = numStr.Substring(0,alphabetStart);
		string behindFirstNum = "0";
		if(alphabetStart < numStrLen)
		{
			behindFirstNum = numStr.Substring(alphabetStart, 1);
		}
		int alphabetType = (numStrLen-1)/3;
		// From alphabetType - 1 = 26 on, a second letter is added in front: 26 gives "BA".
		if (alphabetType - 1 >= 26)
		{
			char alphabet =  (char)((alphabetType-1)/26 + 65);
			suffix += alphabet.ToString();
		}
		if(alphabetType >= 1)
		{
			char alphabet =  (char)((alphabetType-1)%26  + 65);
			suffix += alphabet.ToString();
		}
		
		StringBuilder view = new StringBuilder();
		view.Append(preFirstNum);
		view.Append(".");
		view.Append(behindFirstNum);
		view.Append(suffix);
		return view.ToString();
	}
	public void setNumUnit(List<long> num)
	{
		numUnitList = num;
	}
	public void setStringToNum(string str)
	{
		numUnitList.Clear();
		stringToNum(str,numUnitList);
	}
	/// <summary>
	/// Cuts the digit string from the right into 18-character pieces, adding each as a limb with
	/// the lowest first, and adds the 1 to 17 leftover leading digits last. A 20-digit string gives
	/// its last 18 digits, then its first 2. An empty string adds nothing, and a piece that fails
	/// TryParse adds 0.
	/// </summary>
	private void stringToNum(string str, List<long> numList)
	{
		string piece = string.Empty;
		int preNum = str.Length;
		int nowNum = 0;
		long num = 0;
	
		while(true)
		{
			nowNum = preNum - 18;
			if(nowNum < 0)
			{
				nowNum += 18;
				if(nowNum <= 0)
				{
					break;
				}
				piece = str.Substring(0,nowNum);
				long.TryParse(piece, out num);
				numList.Add(num);
				break;
			}
			piece = str.Substring(nowNum,18);
			long.TryParse(piece, out num);
			numList.Add(num);
			preNum = nowNum;
		}
	}

	/// <summary>
	/// Walks the limbs from the top and skips leading zero limbs. It prints the first nonzero limb
	/// as is and pads each lower limb to 18 digits, so inner zeros survive. Limbs [5, 2] give "2"
	/// followed by "000000000000000005".
	/// </summary>
	public string getNumToString() // 24446744073709551616
	{
		string changeStr = "0";
		int unitCount = numUnitList.Count;
		bool first = true;
	
		if (unitCount > 0)
		{
			changeStr = "0";
			for(int i = unitCount-1;i >=0; i--)
			{
				if(first)
				{
					if(numUnitList[i] > 0)
					{
						changeStr = string.Empty;
						first = false;
						changeStr += string.Format("{0}",numUnitList[i]);
					}
				}else
				{
					changeStr += string.Format("{0:000000000000000000}",numUnitList[i]);
				}
			}
		}
		return changeStr;
	}
	
	/// <summary>
	/// Adds limb by limb, padding both lists with zeros up to the current position, and stops once
	/// no carry is left and both inputs are used up. A final carry therefore adds one more limb.
	/// Two limbs below 10^18 plus a carry stay within long's range.
	/// </summary>
	public List<long> plus(List<long> num)
	{
		List<long> numResult = new List<long>();	
		long current = 0;
		long carry = 0;
		int count = 0;

		for (;;)
		{
			numResult.Add(0);
			
			if (numUnitList.Count <= count)
			{
				numUnitList.Add(0);
			}
			if (num.Count <= count)
			{
				num.Add(0);
			}
			
			current = numUnitList[count] + num [count] + carry;
			carry = plusCheck (count, numResult, current);
			count++;
			if(carry == 0 && count >= num.Count && count >= numUnitList.Count)
			{
				break;
			}
		}
		return numResult;
	}

	// count 는 numUnitList의 인덱스
	private long plusCheck (int index, List<long> result, long plusNum)
	{
		long carry = 0;
		long limb = plusNum;
		
		// The sum is below 2·10^18, so one reduction is enough and the carry is at most 1.
		if (limb >= 1000000000000000000)
		{
			limb = limb % 1000000000000000000;
			if (result.Count <= index)
			{
				result.Add(0);
			}
			result[index] = limb;
			carry = 1;
			return carry;
		}else
		{
			result[index] = limb;
			return carry;
		}
	}

	/// <summary>
	/// Returns an empty list, which reads as zero, whenever the result would be negative. That
	/// happens when num has a nonzero limb above this number's top, when the equal-length top limbs
	/// compare lower, or when the top limb goes negative after borrows.
	/// </summary>
	public List<long> minus(List<long> num)
	{
		List<long> minuusResult = new List<long>();
		long current = 0;
		long borrow = 0;

		if (numUnitList.Count < num.Count && num.FindLastIndex(x => x > 0) >= numUnitList.Count)
		{
			return minuusResult;
		}
		if (numUnitList.Count == num.Count && num.Count > 0)
		{
			current = numUnitList[numUnitList.Count - 1] - num[num.Count - 1];
			if (current < 0)
			{
				return minuusResult;
			}
		}

		for (int i = 0; i < numUnitList.Count; i++)
		{
			minuusResult.Add(0);	
			if (num.Count <= i)
			{
				num.Add(0);
			}
			current = numUnitList[i] - num [i] - borrow;
			if((i == numUnitList.Count - 1) && (current < 0))
			{
				minuusResult.Clear();
				return minuusResult;
			}
			// lastNum is true only for the top limb of this
			// number; borrows happen on every lower limb.
			borrow = minusCheck(i, minuusResult, current, numUnitList.Count - 1 == i);
		}
		return minuusResult;
	}
	
	/// <summary>
	/// A negative lower limb gets 10^18 added and returns a borrow of 1. For example, 3 - 5 stores
	/// 999999999999999998.
	/// </summary>
	private long minusCheck(int index, List<long> result, long minusNum, bool lastNum)
	{
		long borrow = 0;
		long limb = minusNum;
		
		if (limb < 0 && lastNum == false)
		{
			limb = 1000000000000000000 + limb;
			borrow = 1;
			result[index] = limb;
			return borrow;
		}
		else
		{
			result[index] = limb;
			return borrow;
		}
	}

	/// <summary>
	/// Scales only the leading three digits. num becomes hundredths, the first three digits are
	/// multiplied and divided by 100, and the remaining digits are appended unchanged. For 123456 *
	/// 1.5: 123 * 150 / 100 = 184, giving 184456. A factor of 0 gives zero.
	/// </summary>
	public List<long> multiply(float num)
	{
		List<long> multiplyResult = new List<long>();
		long multiplyNum = (long)(num * 100f);

		string numStr = getNumToString();
		int numStrLen = numStr.Length;
		int preIndex = 3;
		if(numStrLen < 3)
		{
			preIndex = numStrLen;
		}

		string pre1000Num = numStr.Substring(0,preIndex);
		string behind1000Num = string.Empty;

		if(preIndex < numStrLen)
		{
			behind1000Num = numStr.Substring(preIndex,numStrLen-preIndex);
		}

		long num1000 = long.Parse(pre1000Num);
		long multiplyValue = num1000 * multiplyNum / 100;
		string multiplyStr =  multiplyValue.ToString() + behind1000Num;
		numStrLen = multiplyStr.Length;

		stringToNum(multiplyStr, multiplyResult);

		if (num == 0f)
		{
			multiplyResult.Clear();
		}
		return multiplyResult;
	}

	/// <summary>
	/// Uses the same leading-three-digit scheme, but the other number is parsed whole into a long
	/// and the product is taken as a decimal. For 12345 * 2: 123 * 2 = 246, giving 24645.
	/// </summary>
	public List<long> multiply(numUnitAlphabet num)
	{
		List<long> multiplyResult = new List<long>();
		long multiplyNum = long.Parse(num.getNumToString());

		string numStr = getNumToString();
		int numStrLen = numStr.Length;
		int preIndex = 3;
		if(numStrLen < 3)
		{
			preIndex = numStrLen;
		}
		
		string pre1000Num = numStr.Substring(0,preIndex);
		string behind1000Num = string.Empty;

		if(preIndex < numStrLen)
		{
			behind1000Num = numStr.Substring(preIndex,numStrLen-preIndex);
		}

		long num1000 = long.Parse(pre1000Num);
		decimal multiplyValue = (decimal)num1000 * multiplyNum;
		string multiplyStr =  multiplyValue.ToString() + behind1000Num;
		numStrLen = multiplyStr.Length;

		stringToNum(multiplyStr, multiplyResult);

		if (multiplyNum == 0)
		{
			multiplyResult.Clear();
		}
		return multiplyResult;
	}
	
	/// <summary>
	/// Approximates this / source from leading digits. It takes up to 4 digits of this, and from
	/// source the same count plus the length difference, kept within source's length. It returns 1
	/// when this has more digits, and 0 when source has over 6 extra digits or its piece does not
	/// parse as an int. For 1500 / 30000 it compares 1500 with 30000, giving 0.05.
	/// </summary>
	float divide(numUnitAlphabet source)
	{
		string myNumStr = getNumToString();
		string sourceNumStr = source.getNumToString();
		
		int myStrLen = myNumStr.Length;
		int sourceStrLen = sourceNumStr.Length;
		int sourceMyStrLen = sourceStrLen - myStrLen;
		if (myStrLen > sourceStrLen)
		{
			return 1.0f;
		}
		else if (sourceMyStrLen > 6)
		{
			return 0f;
		}
		
		int inum = myStrLen;
		if (myStrLen >= 4)
		{
			inum = 4;
		}
		string tempStr = myNumStr.Substring(0,inum);
		
		int myValue = int.Parse(tempStr);
		
		inum += sourceMyStrLen;
		if(sourceStrLen <= inum)
		{
			inum = sourceStrLen;
		}
		
		tempStr = sourceNumStr.Substring(0, inum);
		int sourceValue = 0;
		if(int.TryParse(tempStr,out sourceValue)== false)
		{
			return 0f;
		}
		
		float fResult = (float)myValue / (float)sourceValue;
		
		return fResult;
	}
	
	/// <summary>
	/// Each arithmetic operator builds a new instance around the returned list; the / operator
	/// returns a float ratio instead.
	/// </summary>
	static public numUnitAlphabet operator + (numUnitAlphabet b, numUnitAlphabet c)
	{
		numUnitAlphabet a = new numUnitAlphabet ();
		a.setNumUnit (b.plus (c.getNumUnit ()));
		return a;
	}
	static public numUnitAlphabet operator - (numUnitAlphabet b, numUnitAlphabet c)
	{
		numUnitAlphabet a = new numUnitAlphabet ();
		a.setNumUnit (b.minus (c.getNumUnit ()));
		return a;
	}
	static public numUnitAlphabet operator * (numUnitAlphabet b, float c)
	{
		numUnitAlphabet a = new numUnitAlphabet ();
		a.setNumUnit (b.multiply (c));
		return a;
	}
	static public numUnitAlphabet operator * (numUnitAlphabet b, numUnitAlphabet c)
	{
		numUnitAlphabet a = new numUnitAlphabet ();
		a.setNumUnit (b.multiply (c));
		return a;
	}
	static public float operator / (numUnitAlphabet b, numUnitAlphabet c)
	{
		return b.divide(c);
	}
	
	/// <summary>
	/// Limbs, least significant first, each holding up to 18 decimal digits.
	/// </summary>
	private List<long> numUnitList = new List<long>();

}
