/*
 * Shows a short green or red text popup under a parent, and the component it adds removes that
 * popup later.
 */
using UnityEngine;
using UnityEngine.UI;

public static class PopupController
{
	private const string PrefabPath = "Prefabs/UI/Pop-up";
	private class PopupSelfDestroy : MonoBehaviour
	{
		private void Update()
		{
			Transform child = transform.GetChild(0);
			// The popup is destroyed once its first child's local y goes above 60. If the child
			// never rises that far, the popup stays.
			if (child.transform.localPosition.y > 60)
				Destroy(gameObject);
		}
	}

	private static readonly Color greenColor = new Color(138f / 255f, 1, 0);
	private static readonly Color redColor = new Color(235f / 255f, 44f / 255f, 22f / 255f);
	public static void Show(Vector3 localPosition, Transform parent, string text, bool green, bool small = true)
	{
		GameObject obj = Resources.Load<GameObject>(PrefabPath);
		obj = Object.Instantiate(obj, parent);
		obj.transform.localPosition = localPosition;
		obj.AddComponent<PopupSelfDestroy>();
		Transform child = obj.transform.GetChild(0);
		child.GetComponent<Text>().text = text;
		child.GetComponent<Text>().color = green ? greenColor : redColor;
		child.GetComponent<Text>().fontSize = small ? 355 : 400;
	}
}
