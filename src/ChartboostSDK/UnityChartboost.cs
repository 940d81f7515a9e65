/*
 * Chartboost option enums; CBLevelType starts at 1, so CURRENT_AREA is 2 and so on up to
 * OTHER_NONSEQUENTIAL at 5.
 */
using UnityEngine;

namespace ChartboostSDK {
	public enum CBLevelType {
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA,
		CHARACTER_LEVEL,
		OTHER_SEQUENTIAL,
		OTHER_NONSEQUENTIAL,
	}

	public enum CBStatusBarBehavior {
		Ignore,
		RespectButtons,
		Respect,
	}

	public enum CBClickError {
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal,
	}
}
