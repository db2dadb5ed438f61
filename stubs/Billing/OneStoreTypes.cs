// Stand-in for the ONE store IAP SDK's Unity side: the reply types of its Java RequestAdapter,
// which sends them as JSON to the "MadOneStoreIAP" GameObject (read there with JsonUtility).
using System;
using System.Collections.Generic;

public class IapResponse
{
	[Serializable]
	public class Response
	{
		public Result result;
	}

	[Serializable]
	public class Result
	{
		public List<Product> product;
		public string txid;
		public string receipt;
	}

	[Serializable]
	public class Product
	{
		public string id;
		public string name;
		public double price;
	}
}

public class IapError
{
	[Serializable]
	public class Error
	{
	}
}
