/*
 * Scrolls the treadmill band texture to show motion. Run and Stop only flip a flag. Update then
 * moves the band speed toward bandSpeed, or down to zero, at half of bandSpeed per second, so from
 * rest the band reaches full speed in two seconds. That speed shifts the texture offset every
 * frame.
 */
using UnityEngine;


public class ActivityPropTreadmill : ActivityProp {

	public	GameObject	PlayerTarget;
	public	GameObject	BandObject;

	private float		bandSpeed = 1.0f;
	private bool		running;
	private float		currentBandSpeed;
	private MeshRenderer bandRenderer;

    /// <summary>
    /// Takes effect gradually, since Update clamps and ramps toward the new value.
    /// </summary>
    public void SetIdealBandSpeed(float speed) {
        bandSpeed = speed;
    }

	public	override void Awake() {
		base.Awake();

		bandRenderer = BandObject.GetComponent<MeshRenderer>();
		// Reading material creates a copy for this renderer, which OnDestroy destroys.
		bandRenderer.material = bandRenderer.material;
	}

	public	override void OnDestroy() {
		base.OnDestroy();

		Destroy(bandRenderer.material);
		bandRenderer.material = null;
	}

	public void Update() {
		if (running) {
			currentBandSpeed = Mathf.Clamp(currentBandSpeed + bandSpeed / 2.0f * Time.deltaTime, 0.0f, bandSpeed);
		} else {
			currentBandSpeed = Mathf.Clamp(currentBandSpeed - bandSpeed / 2.0f * Time.deltaTime, 0.0f, bandSpeed);
		}

		AddBandOffset(currentBandSpeed * Time.deltaTime);
	}

	private	void AddBandOffset(float offset) {
		Vector2 offsetVector = bandRenderer.material.mainTextureOffset;
		offsetVector.y = Utils.MathUtils.Wrap(offsetVector.y - offset, 0.0f, 1.0f);	// Subtracted so the band moves in the opposite direction.
		bandRenderer.material.mainTextureOffset = offsetVector;
	}

	public	override void Run() {
		running = true;
	}

	public	override void Stop() {
		running = false;
	}
}
