// Stand-in for the Unity engine's UI components (UnityEngine.UI): a label and a button, with no
// drawing.
namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text;
		public Color color = new Color (1, 1, 1);
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}
}

namespace UnityEngine.SceneManagement { }
