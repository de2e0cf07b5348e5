/*
 * Places the object once at start against one edge of the orthographic camera found by the name
 * "Camera", then adds the offsets. The edge is measured from the world origin rather than from the
 * camera's position.
 */
using UnityEngine;

public class ScreenRelativePosition : MonoBehaviour {
	

	public enum ScreenEdge{
		LEFT, RIGHT, TOP, BOTTOM
	}
	
	public ScreenEdge screenEdge;
	public float yOffset;
	public float xOffset;
	
	// Use this for initialization
	void Start () {
		Vector3 temp = transform.position;
		Camera cam = GameObject.Find ("Camera").GetComponent<Camera> ();

		switch (screenEdge) {
		case ScreenEdge.RIGHT:
			// With orthographicSize 5 and aspect 1.6, the right edge is 1.6 × 5 = 8, so x = 8 +
			// xOffset.
			temp.x = cam.aspect * cam.orthographicSize + xOffset;
			temp.y = yOffset;
			break;
		case ScreenEdge.TOP:
			temp.y = cam.orthographicSize + yOffset;
			temp.x = xOffset;
			break;
		case ScreenEdge.LEFT:
			temp.x =  -1 * cam.aspect * cam.orthographicSize + xOffset;
			temp.y = yOffset;
			break;
		case ScreenEdge.BOTTOM:
			temp.y =  -1 * cam.orthographicSize + yOffset;
			temp.x = xOffset;
			break;
		}
		
		transform.position = temp;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
