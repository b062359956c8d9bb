/*
 * Shows one class entry. Initialize sets the title and picks a label and exactly one of three
 * status icons from enrollment and completion. Recycle clears the class before returning the
 * object to its pool.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

public class ProducerClassDisplay : DisplayObject
{
	#region INSPECTOR

	[SerializeField]
	private Text tittle;

	[SerializeField]
	private Text description;

	[SerializeField]
	private Image completedImage;

	[SerializeField]
	private Image privateImage;

	[SerializeField]
	private Image publicImage;

	#endregion

	#region PROTECTED

	protected ClassInfo classInfo;

	#endregion

	#region METHODS

	protected override void Initialize()
	{
		base.Initialize();
		classInfo = (ClassInfo)Data.ObjectData;

		tittle.text = classInfo.title;
		
		// Enrolled with completion 100 shows the completed icon. Enrolled at any other completion,
		// for example 60, falls to the next branch and shows the public icon. Not enrolled shows
		// the private icon.
		if (classInfo.isUserEnrolled  && classInfo.completion == 100)
		{
			description.text = "Free Class";
			completedImage.enabled = true;
			privateImage.enabled = false;
			publicImage.enabled = false;
		}
		else if (classInfo.isUserEnrolled )
		{
			description.text = "Free Class";
			completedImage.enabled = false;
			privateImage.enabled = false;
			publicImage.enabled = true;
		}
		else
		{
			description.text = "Private Class";
			completedImage.enabled = false;
			privateImage.enabled = true;
			publicImage.enabled = false;
		}
	}

	public override void ClearData()
	{
		base.ClearData();
		classInfo = null;
	}

	public override void Recycle()
	{
		ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY, gameObject);
	}


	#endregion
}
