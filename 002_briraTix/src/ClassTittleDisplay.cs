/*
 * Header cell for a class list that shows a link to more classes from the same producer while the
 * internet is up, and resizes its LayoutElement every frame to fit its stacked children.
 */
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class ClassTittleDisplay : DisplayObject
{
	[SerializeField]
	private Button seeMoreButton;
	[SerializeField]
	private Text seeMoreText;

	private ClassTittleDisplayGroup classTittleGroup;
	private LayoutElement layoutElement;
	protected override void Initialize()
	{
		base.Initialize();
		classTittleGroup = (ClassTittleDisplayGroup)Data.ObjectData;
		layoutElement = GetComponent<LayoutElement>();
		if (GuiManager.Instance.IsInternetUp)
		{
			seeMoreButton.gameObject.SetActive(true);
			seeMoreText.text = "More classes from " + classTittleGroup.GetClassInfo().classProducer.GetFullName();
		}
		else
		{
			seeMoreButton.gameObject.SetActive(false);
		}
	}

	public override void ClearData()
	{
		base.ClearData();
		classTittleGroup = null;
	}

	public override void Recycle()
	{
		ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.CLASS_TITLE, gameObject);
	}

	public void Update()
	{
		// The resize runs only while the object is active, so hidden pooled instances skip it.
		if (gameObject.activeInHierarchy)
		{
			layoutElement.minHeight = GetHeight();
			layoutElement.preferredHeight = GetHeight();
		}
		}
	/// <summary>
	/// Adds up the children's heights, with 30 between neighbours, plus 80. For example, children
	/// of 100 and 50 give 80 + 100 + 30 + 50 = 260, and no children give 80.
	/// </summary>
	public override float GetHeight()
	{
		var variableHeight = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			variableHeight += transform.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
			if (i != transform.childCount - 1)
			{
				variableHeight += 30;
			}
		}
		return 80 + variableHeight;
	}
}
