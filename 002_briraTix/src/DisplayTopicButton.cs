/*
 * Fills a pooled list button from a LessonTopicInfo. Initialize copies the title and description,
 * shows the completed and assignment flags, and dims a disabled topic and stops it taking input.
 * ClearData puts every field back to its blank, enabled default, and Recycle clears before handing
 * the object back to the topic button pool.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A display object for a topic.
/// </summary>
public class DisplayTopicButton : DisplayObject
{
	#region INSPECTOR

	[SerializeField] private Text topicTitle;

	[SerializeField] private Text topicDescription;

	[SerializeField] private Image completedFlag;

	[SerializeField] private Image assignmentFlag;

	#endregion

	#region INSPECTOR
	[SerializeField] private CanvasGroup canvasGroup;
	#endregion
	#region VARS

	private LessonTopicInfo currentTopic;

	#endregion

	#region METHODS

	#region PROTECTED
	protected override void Initialize()
	{
		base.Initialize();
		currentTopic = Data.ObjectData as LessonTopicInfo;

		topicTitle.text = currentTopic.Title;
		topicDescription.text = currentTopic.Description;

		// The completed flag shows only at exactly 100, so a topic at 99 keeps it hidden.
		completedFlag.enabled = currentTopic.Completion == 100;
		assignmentFlag.enabled = currentTopic.AssignementExists;

		canvasGroup.alpha = currentTopic.Enabled ? 1 : 0.5f;
		// A disabled topic is drawn at half alpha and stops blocking raycasts, so it no longer
		// receives pointer input.
		canvasGroup.blocksRaycasts = currentTopic.Enabled;
	}
	public LessonTopicInfo GetCurrentTopic() { 
		return currentTopic;
	}

	public override void Recycle()
	{
		ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.TOPIC_DISPLAY_BUTTON, gameObject);
	}

	public override void ClearData()
	{
		base.ClearData();
		
		currentTopic = null;
		topicTitle.text = string.Empty;
		topicDescription.text = string.Empty;
		
		completedFlag.enabled = false;
		assignmentFlag.enabled = false;
		
		canvasGroup.blocksRaycasts = true;
		canvasGroup.alpha = 1;
	}

	#endregion

	#endregion
}
