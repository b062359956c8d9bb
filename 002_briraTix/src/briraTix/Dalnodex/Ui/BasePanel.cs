using System.Linq;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Base class for Gui panels. Each panel has a certain type.
	/// All panels should extend this class.
	/// </summary>
	public class BasePanel : MonoBehaviour
	{
		public Enum.PanelType Type;

		public Enum.PanelExibitionType exibitionType;

		private bool isActive;

		public bool IsActive
		{
			get { return isActive; }
			// Setting this activates or deactivates the GameObject first, then cascades Open or
			// Close to the child panels, and only then stores the flag.
			private set
			{
				ActivateGameObject(value);
				isActive = value;
			}
		}

		/// <summary>
		/// This function is called when the object is started. Should only be implemented by any other Panel.
		/// </summary>
		public virtual void Awake() { }

		/// <summary>
		/// This function is called when a panel needs to be opened. Should only be implemented by a specific panel.
		/// </summary>
		public virtual void Open()
		{
			IsActive = true;
		}

		/// <summary>
		/// This function is called when a panel needs to be closed. Should only be implemented by a specific panel.
		/// </summary>
		public virtual void Close()
		{
			IsActive = false;
		}

		/// <summary>
		/// This function is called when the panel is set up. Should only be implemented by a specific panel.
		/// </summary>
		public virtual void Setup()
		{
			IsActive = false;
		}

		private void ActivateGameObject(bool active)
		{
			gameObject.SetActive(active);
			var panels = gameObject.GetComponentsInChildren<BasePanel>(true);
			// Starts at 1 because GetComponentsInChildren returns this panel itself first. Inactive
			// children are included, so the cascade finds closed children on open, and every child
			// once this object is hidden on close.
			for (int i = 1; i < panels.Length; i++)
			{
				if (active)
				{
					// Only panels whose active state differs are toggled, so a child that is
					// already open is not reopened.
					if (!panels[i].gameObject.activeSelf) panels[i].Open();
				}
				else
				{
					if (panels[i].gameObject.activeSelf) panels[i].Close();
				}
			}
		}

		protected void PostEvent<TEvent>(TEvent message) where TEvent : class
		{
			Events.EventBus.Instance.PostEvent(message);
		}

		/// <summary>
		/// The new widget is parented without resetting its local transform, so world position and
		/// scale may carry over from the prefab.
		/// </summary>
		public T AddWidget<T>(T prefab, Transform parent) where T : MonoBehaviour
		{
			var child = Instantiate(prefab.gameObject);
			child.transform.SetParent(parent);
			return child.GetComponent<T>();
		}

		/// <summary>
		/// Includes inactive children, and replaces only alpha while keeping each colour's RGB.
		/// </summary>
		public void SetAlpha(float alpha)
		{
			GetComponentsInChildren<UnityEngine.UI.Image>(true).ToList().ForEach(img =>
			{
				Color temp = img.color;
				img.color = new Color(temp.r, temp.g, temp.b, alpha);
			});

			GetComponentsInChildren<UnityEngine.UI.Text>(true).ToList().ForEach(txt =>
			{
				Color temp = txt.color;
				txt.color = new Color(temp.r, temp.g, temp.b, alpha);
			});
		}
	}
}
