/*
 * Shows one class as a pooled list cell. Initialize copies the ClassInfo from the cell's group
 * data into the title, the progress bar, the art and the active state. ClearData resets the
 * active-state styling, and the art load is requested again every frame and on each cell refresh.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

public class ClassLessonButton : DisplayObject
{
	[SerializeField]
	private Text tittleText;
	[SerializeField]
	private Image progressImage;
	[SerializeField]
	private CanvasGroup canvasGroup;
	[SerializeField]
	private ImageDisplayComponent imageDisplay;

	private ClassInfo classInfo;

	protected override void Initialize()
	{
		base.Initialize();
		classInfo = ((ClassDisplayGroup)Data.ObjectData).GetClassInfo();
		tittleText.text = classInfo.title;
		// Completion is a percentage, so a completion of 40 fills 0.4 of the bar.
		progressImage.fillAmount = classInfo.completion / 100f;
		imageDisplay.Initialize(classInfo?.classArtUri);
		canvasGroup.blocksRaycasts = classInfo.isActive;
		canvasGroup.alpha = classInfo.isActive ? 1f : 0.5f;
	}

	public override void ClearData()
	{
		base.ClearData();
		classInfo = null;
		canvasGroup.blocksRaycasts = true;
		canvasGroup.alpha = 1f;
	}

	public override void Recycle()
	{
		base.Recycle();
		PoolManager.instance.Recycle(PoolManager.PoolType.CLASS_INFO_DISPLAY, gameObject);
	}

	public override void RefreshCellView()
	{
		base.RefreshCellView();
		CheckImage();
	}

	private void CheckImage()
	{
		string path = classInfo?.classArtUri;
		imageDisplay.LoadThumbnailIfStillNotLoaded(path);
	}


	private void Update()
	{
		CheckImage();
	}
}
