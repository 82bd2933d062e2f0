/*
 * Toggles a zoomed view. SetZoomStatus plays opposite animations on the UI and the generator, and
 * sets the target orthographic size to the original or the original divided by 1.5. Update eases
 * the camera toward that target while CoreCamera.isDown is false. blockCoreCamera stays true for
 * 0.75 seconds after the latest toggle.
 */
using UnityEngine;
using System.Collections;

public class HideInterface : MonoBehaviour {
	[Header("IsActive Status")]
	public bool status      = false;
	public bool blockCoreCamera = false;

	[SerializeField]
	private GameObject      UI              = null;
	[SerializeField]
	private Camera          cam             = null;

	[Space]
	Animator                anim            = null;

	public float            size            = 0.0f;
	float originSize        = 0.0f;

	IEnumerator             IEBlock;

	CoreCamera CC;
	CellGeneration CG;

	void Start () {
		CG = FindObjectOfType<CellGeneration> ();
		CC = FindObjectOfType<CoreCamera> ();
		anim = UI.GetComponent<Animator> ();
		originSize = size = cam.orthographicSize;
	}

	public void Click() {
		SetZoomStatus (!status);
	}

	void Update () {
		if (Utils.RoundFloat (cam.orthographicSize, 2) != size && CC.isDown == false) {
			// Each frame closes a share of the gap equal to 5 times deltaTime, so the easing slows
			// as it nears the target.
			cam.orthographicSize = Mathf.Lerp (cam.orthographicSize, size, 5.0f * Time.deltaTime);
		}
	}

	public void SetZoomStatus (bool mode) {
		status = mode;
		if (status == false) {
			anim.Play ("open");
			CG.GetComponent<Animator> ().Play ("close");
			size = originSize;
		} else {
			anim.Play ("close");
			CG.GetComponent<Animator> ().Play ("open");
			size = originSize / 1.5f;
		}
		// Stopping the previous timer makes the 0.75 second block count from the latest call.
		if (IEBlock != null)
			StopCoroutine (IEBlock);
		blockCoreCamera = true;
		IEBlock = IEBlockCoreCamera ();
		StartCoroutine (IEBlock);
	}

	IEnumerator IEBlockCoreCamera () {
		yield return new WaitForSeconds (0.75f);
		blockCoreCamera = false;
		IEBlock = null;
	}
}
