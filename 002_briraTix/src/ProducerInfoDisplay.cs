/*
 * Shows a producer's name and background with an optional link button. Initialize caches the
 * LayoutElement, and Update then sets its minimum height from GetHeight on every frame while the
 * object is active.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

public class ProducerInfoDisplay : DisplayObject
{
	#region INSPECTOR

	[SerializeField]
	private Text producerTittle;
	
	[SerializeField]
	private Text description;

	[SerializeField]
	private Button seeMoreButton;

	[SerializeField]
	private Text seeMoreText;

	#endregion

	#region PRIVATE

	private ProducerInfo producerInfo;
	private LayoutElement layoutElement;

	#endregion

	#region METHODS

	protected override void Initialize()
	{
		base.Initialize();
		producerInfo = (ProducerInfo)Data.ObjectData;
		producerTittle.text = producerInfo.GetFullName();
		description.text = producerInfo.background;

		layoutElement = GetComponent<LayoutElement>();

		// The see-more button appears only when an external link is set, and its label reuses the
		// full name already written to the title.
		if (string.IsNullOrEmpty(producerInfo.externalLink))
		{
			seeMoreButton.gameObject.SetActive(false);
		}
		else
		{
			seeMoreButton.gameObject.SetActive(true);
			seeMoreText.text = "Enroll in more from " + producerTittle.text;
		}
	}

	[UsedImplicitly]
	public void OnClickProducerExternalLink()
	{
		Application.OpenURL(producerInfo.externalLink);
	}

	public override void ClearData()
	{
		base.ClearData();
		producerInfo = null;
	}

	public override void Recycle()
	{
		ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.PRODUCER_INFO, gameObject);
	}
	
	public void Update()
	{
		if (gameObject.activeInHierarchy)
		{
			layoutElement.minHeight = GetHeight();
		}
	}
	

	public override float GetHeight()
	{
		// Sums the child heights with a 20-unit gap between neighbours and adds 80. Children of
		// 100 and 50 give 100 + 20 + 50 + 80 = 250, and no children give 80.
		float height = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			height += transform.GetChild(i).GetComponent<RectTransform>().rect.height;
			if (i != transform.childCount -1 )
				height += 20;
		}
		return 80 + height;
		
	}
	#endregion
}
