namespace PELTARO{
	/// <summary>
	/// One value per SDK, from 0 with no gaps; each name is also the name of its config class.
	/// </summary>
	public enum GASDKEnum{
		LoggerCISGA,
		FlurryCISGA,
		GoogleCISGA
	}
	
	public enum GAResultEnum{
		Ok,
		Failed
	}
	
	public enum CloudConfigEnum{
		Parse
	}
	
	[System.Serializable]
	public class GoogleCISGA : GASDKInfo
	{
		public GoogleCISGA () : base(GASDKEnum.GoogleCISGA)
		{
		}
	}
}
