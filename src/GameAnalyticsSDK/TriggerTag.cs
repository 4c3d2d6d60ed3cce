/*
 * Declares plain enums: two platform lists in the GameAnalyticsSDK namespace and a global list of
 * jump, edge, crash and climb tags.
 */
using UnityEngine;
using GameAnalyticsSDK;

namespace GameAnalyticsSDK
{
    public enum GAPlatform
    {
        None,
        iOS,
        Android
    }

    public enum GAPlatformSignUp
    {
        iOS,
        Android
    }

}

public enum TriggerTag
{
	none,
	LowJump,
	LowJump_Fail,
	MediumJump,
	MediumJump_Fail,
	HighJump,
	HighJump_Fail,
	EdgeUp,
	EdgeFall,
	Abyss,
	SlideRamp,
	CanopyBar,
	Crash,
	CrashSlide,
	CrashObstacle,
	Climb,
}
