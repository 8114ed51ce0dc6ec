using UnityEngine;

namespace VoxelBusters.AssetStoreProductUtility.Internal
{
	internal class Constants : MonoBehaviour
	{
		#region Constants
		
		internal const string		kCopyrights						= "Copyright © 2015 Sample Works Ltd. All rights reserved.";
		
		internal const string		kButtonSkipVersion				= "Skip";
		internal const string		kButtonDownloadFromAssetStore	= "Go To Asset Store";
		internal const string		kButtonDownloadFromOurServer	= "Download";
		
		#endregion
	}
}
