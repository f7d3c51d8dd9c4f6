/*
 * Satisfies the social platform interface with empty methods, so every report is ignored.
 */
using UnityEngine;

public class NullPlatform : ISocialPlatform {

	public void Initialize() {}
	public void Update() {}
	public void ReportAchievementProgress( string id, float progress = 100.0f ) {}
	public void ReportLeaderboardProgress( string id, long score ) {}
}
