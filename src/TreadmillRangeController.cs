using UnityEngine;

public class TreadmillRangeController {
	float time;
	float updateSpeed = 1f;
	bool updating;

	/// <summary>
	/// The starting range is also the outer bound that Shrink and Move never go past.
	/// </summary>
	public TreadmillRangeController(float lowerStart, float upperStart) {
		this.minLower = lowerStart;
		this.maxUpper = upperStart;
		currentLowerRange = lowerStart;
		currentUpperRange = upperStart;
	}
	
	public float totalRange {
		get {
			return (currentUpperRange - currentLowerRange);
		}
	}
	
	public float middleRange {
		get {
			return ((currentUpperRange - currentLowerRange) / 2) + currentLowerRange;
		}
	}

	public float minLower {
		get;
		private set;
	}
	
	public float maxUpper {
		get;
		private set;
	}

	public float currentLowerRange {
		get;
		private set;
	}
	
	public float currentUpperRange {
		get;
		private set;
	}
	
	public float targetLowerRange {
		get;
		private set;
	}
	
	public float targetUpperRange {
		get;
		private set;
	}

	private void SetTargets(float lower, float upper, float speed = 1f) {
		targetLowerRange = lower;
		targetUpperRange = upper;
		updateSpeed = speed;
		time = 0f;
		updating = true;
	}
	
	/// <summary>
	/// Narrows both ends by the same delta, with up to 10 random tries to keep inside bounds with a
	/// positive size.
	/// </summary>
	public void Shrink(float min, float max, float minSize) {
		var tries = 0;
		
		var delta = Random.Range(min, max);
	
		do {
			// Make sure we are not outside our bounds
			var tempLower = currentLowerRange + delta;
			var tempUpper = currentUpperRange - delta;
			var tempSize = tempUpper - tempLower;
			
            if (tempLower >= this.minLower && tempUpper <= this.maxUpper && tempSize > 0)
            {
                break;
            }
			
			delta = Random.Range(min, max);
			tries++;
		} while (tries < 10);
		
		// If 10 times we were unable to find a good delta, just use the minimum size
		if(tries == 10) // Should not be lower, just in case
		{
			Utils.DebugLog.Warning( "[TreadmillRangeController] failed to find proper delta, resotrting to min {0}", minSize );
			delta = minSize;
		}
		
		var newLower = currentLowerRange + delta;
		var newUpper = currentUpperRange - delta;
		var newSize = newUpper - newLower;
		// If too narrow, give back half the shortfall from each side. E.g. range [0,10], delta 4
		// gives size 2; with minSize 4, extra is 1, delta becomes 3 and the range [3,7].
		if (newSize < minSize)
		{
			// Difference between delta and minimum size
			var extraSize = (minSize - newSize) / 2f;
			// We now take less delta to compensate the size
			delta -= extraSize;
			// Then recalculate the values
			newLower = currentLowerRange + delta;
			newUpper = currentUpperRange - delta;
			
			Utils.DebugLog.Info("[TreadmillRangeController] new size {0} lower than min {1}, clamping by adding {2}", newSize, minSize, extraSize);
		}
		
		// This is the sum of the ends' distances from zero, not the width. E.g. [3,7] gives speed 0.1.
		var totalSize = Mathf.Abs(newLower) + Mathf.Abs(newUpper);
		// Something small so that it looks like it is pinching, dividing by 100 so that it doesnt look to fast
		var speed = totalSize / 100f;
		
		// Shrink the game range
		SetTargets(newLower, newUpper, speed);
		Utils.DebugLog.Info("[TreadmillRangeController] shrinking range by {0} to [{1}, {2}] with speed {3}", delta, targetLowerRange, targetUpperRange, speed);
	}
	
	
	/// <summary>
	/// Shifts both ends by the same delta in a random direction; returns false and leaves the range
	/// alone if 10 tries all fall out of bounds.
	/// </summary>
	public bool Move(float min, float max) {
		var tries = 0;
		
		var delta = Random.Range(min, max);
		if (Random.value > 0.5f)
		{
			delta *= -1f;
		}
		
		do {
			// Make sure we are not outside our bounds
			var tempLower = currentLowerRange + delta;
			var tempUpper = currentUpperRange + delta;
			var tempSize = tempUpper - tempLower;
			
            if (tempLower >= this.minLower && tempUpper <= this.maxUpper && tempSize > 0)
            {
                break;
            }
			
			delta = Random.Range(min, max);
			if (Random.value > 0.5f)
			{
				delta *= -1f;
			}
			tries++;
		} while (tries < 10);

		if (tries < 10) {
			var totalSize = Mathf.Abs(currentUpperRange + delta) + Mathf.Abs(currentLowerRange + delta);
			// Dividing by 100 so that it doesnt look to fast
			var speed = totalSize / 100f;
			
			// Move the game range
			SetTargets(currentLowerRange + delta, currentUpperRange + delta, speed);
			Utils.DebugLog.Info("[TreadmillRangeController] moving range to by {0} to [{1}, {2}] with speed {3}", delta, targetLowerRange, targetUpperRange, speed);
			return true;
		}
		
		return false;
	}
	
	
	public bool Updating() {
		if (updating) {
			// time also serves as the lerp factor; lerping from the current value speeds up the
			// approach, and once time reaches 1 the ends land exactly on target, ending the
			// update.
			time += updateSpeed * Time.deltaTime;
			currentLowerRange = Mathf.Lerp(currentLowerRange, targetLowerRange, time);
			currentUpperRange = Mathf.Lerp(currentUpperRange, targetUpperRange, time);
			
			if (currentLowerRange.Equals(targetLowerRange) && currentUpperRange.Equals(targetUpperRange)) {
				updating = false;
			}
		}
		
		return updating;
	}
	
	public bool IsWithinRange(float value) {
		// Both ends are inclusive.
		return (value >= currentLowerRange && value <= currentUpperRange);
	}
}
