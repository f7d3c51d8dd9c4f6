/*
 * Named values for animation work: layer names, parameter names, trigger names and the numeric
 * codes meant for those parameters. It also holds step and tuning values for the sleep sequence,
 * and enums for jump and punch kinds. Each nested struct only groups static fields, so code reads
 * them as AnimationConstants.Group.Field without creating anything. The string values are what
 * gets matched, so editing a value, not a field name, changes what it refers to.
 */
using UnityEngine;

public class AnimationConstants {
	public struct Layers {
		/// <summary>
		/// The base layer is given as an index (0), while every other layer here is given as a name
		/// string.
		/// </summary>
		public static int BaseLayer = 0;
			
		public static string Facial         = "FacialOverride";
		public static string FatPose        = "FatAdditivePose";
		public static string DumbbellPose   = "DumbbellPose";
		public static string DumbbellLeftPose    = "DumbbellLeftPose";
		public static string DumbbellRightPose   = "DumbbellRightPose";
		public static string ReactionsAdditive = "ReactionsAdditive";
	}
	
	public struct Parameters {
		public static string Activity   = "Activity";
		public static string ActivityFatBlend = "ActivityFatBlend";
		public static string ActivityPose   = "ActivityPose";
		public static string ActivitySpeed = "ActivitySpeed";
		public static string DumbbellSpeedLeft  = "DumbbellSpeedLeft";
		public static string DumbbellSpeedRight = "DumbbellSpeedRight";
		public static string FacialExpression   = "FacialExpression";
		public static string Idle       = "Idle";
		public static string Reaction   = "Reaction";
        public static string FunnyFaces = "FunnyFaces";
        /// <summary>
        /// The field name and the value differ: the string is "SleepActivity".
        /// </summary>
        public static string ActivitySleep = "SleepActivity";
		public static string Walk	= "Walk";
		public static string WalkSpeed 	= "WalkSpeed";
		public static string WalkTurn 	= "WalkTurn";
		public static string IsActivityPerfect = "IsActivityPerfect";
        public static string IsSleeping = "IsSleeping";
	}
	
	public struct Triggers {
		public static string ActivityEnd    = "ActivityEnd";
		public static string ActivityFail   = "ActivityFail";
		public static string ActivityMistake    = "ActivityMistake";
		public static string ActivityReady  = "ActivityReady";
		public static string ActivityTrigger    = "ActivityTrigger";
		public static string CheatMeal  = "CheatMeal";
		public static string Drink      = "Drink";
		public static string DrinkPowerup   = "DrinkPowerup";
		public static string Eat        = "Eat";
		public static string EndCheatMeal   = "EndCheatMeal";
		public static string FoodFull   = "FoodFull";
		public static string HighFive   = "HighFive";
		public static string HighFiveFail   = "HighFiveFail";
		public static string InterruptCheatMeal = "InterruptCheatMeal";
		public static string PlayReaction   = "PlayReaction";
        public static string ShowFunnyFaces = "ShowFunnyFaces";
		public static string StaminaFull   = "StaminaFull";
		public static string UseSpoon   = "UseSpoon";
	}

	public struct Activity {
		/// <summary>
		/// Activity codes are distinct integers from 0 to 8, with None as 0, so a new activity
		/// needs an unused number.
		/// </summary>
		public static int None = 0;
		public static int Treadmill = 1;
		public static int JumpRope = 2;
		public static int Dumbbells = 3;
		public static int Boxing = 4;
		public static int EatandDrink = 5;
        public static int Sleep = 6;
        public static int GymBedroom = 7;
        public static int Yoga = 8;
	}
	
	public struct Idle {
		/// <summary>
		/// Idle levels sit on a 0 to 1 scale, so any value in between falls between the named
		/// levels.
		/// </summary>
		public static float Normal = 0f;
		public static float Tired = 0.5f;
		public static float VeryTired = 1f;
	}
	
	public struct Facial {
		/// <summary>
		/// Facial codes mostly step by 0.1 from 0 to 1. Tired and VeryTired are placed at 0.11 and
		/// 0.12, just after Burping, so a new code must avoid these exact values.
		/// </summary>
		public static float Normal = 0f;
		public static float Burping = 0.1f;
		public static float Tired = 0.11f;
		public static float VeryTired = 0.12f;
		public static float Confused = 0.2f;
		public static float Excited = 0.3f;
		public static float Frown = 0.4f;
		public static float Angry = 0.5f;
		public static float Sleepy = 0.6f;
		public static float Smile = 0.7f;
		public static float Surprised = 0.8f;
		public static float LOL  = 0.9f;
		public static float Talk = 1f;
	}
	
	public struct Reaction {
		/// <summary>
		/// Reaction codes are whole numbers with gaps: 1 to 6 for the touch zones, then 13, then 17
		/// to 19.
		/// </summary>
		public static float TouchLeftUp     = 1f;
		public static float TouchCenterUp   = 2f;
		public static float TouchRightUp    = 3f;
		public static float TouchLeftDown   = 4f;
		public static float TouchCenterDown = 5f;
		public static float TouchRightDown  = 6f;
		public static float Hungry  = 13f;
		public static float SceneTransition = 17f;
		public static float ScratchHead = 18f;
		public static float SitTired = 19f;
	}
	
	public struct Sleep {
		/// <summary>
		/// The ints 1 to 5 name steps of the sleep sequence. The float fields below them are tuning
		/// values kept in the same struct.
		/// </summary>
		public static int Ideal = 1;
		public static int JumpToBed = 2;
		public static int GetUpFromBed = 3;
		public static int WalkToInitial = 4;
		public static int GoToIdeal = 5;
		public static float CharecterWalkSpeed = 1;
		public static float RefuseToSleepDelay = 5.12f;
		public static float JumpToBedXOffset = 0.52f;
		public static float JumpToBedYOffest = 0.9f;
		public static float WaitDelayForLanding = 1.8f;
	}
	
	/// <summary>
	/// Enum values are implicit, from Normal 0 to Double 3, so reordering the members changes their
	/// numbers.
	/// </summary>
	public enum JumpTypes {
		Normal, 
		Right, 
		Left,
		Double
	}

    /// <summary>
    /// Values are implicit, from Jab 0 to Super 4; inserting a member shifts every number after it.
    /// </summary>
    public enum PunchType
    {
        Jab,
        Body,
        Double,
        Headbutt,
        Super
    }
	
	public struct ShopWardrobe {
		/// <summary>
		/// The shop, gift and clock groups each hold only string names.
		/// </summary>
		public static string ChangeWardrobe = "ChangeWardrobe";
		public static string BuyWardrobe = "BuyWardrobe";
	}
	
	public struct Gift {
		public static string OpenGift = "OpenGift";
	}
	
	public struct Clock {
		public static string ClockAlarm = "ClockAlarm";
	}
}
