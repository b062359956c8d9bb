/*
 * Shows one lesson's description and instructor name and keeps its LessonInfo so the server lesson
 * ID can be read back later. ClearData blanks both texts and drops the reference. Getters expose
 * the open button and results object so other code can wire them up.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

public class LessonDisplay : DisplayObject
{
    [SerializeField]
    private Text Lesson;
    [SerializeField]
    private Text Instructor;
    [SerializeField]
    private Button LessonButtonOpen;
    [SerializeField]
    private GameObject LessonResults;
    private LessonInfo currentLessonInfo;


    public override void ClearData()
    {
        base.ClearData();
        Lesson.text = string.Empty;
        Instructor.text = string.Empty;
        currentLessonInfo = null;
    }

    public void Intialize( LessonInfo p_lessonRequest )
    {
        currentLessonInfo = p_lessonRequest;

        Lesson.text = currentLessonInfo.description;
        Instructor.text = currentLessonInfo.instructorName;

        currentLessonInfo.serverLessonInfoID = p_lessonRequest.serverLessonInfoID;
    }

    /// <summary>
    /// Throws NullReferenceException if called before Intialize or after ClearData, because
    /// currentLessonInfo is null then.
    /// </summary>
    public int GetLessonID()
    {
        return currentLessonInfo.serverLessonInfoID;
    }

    public Button GetLessonButtonOpen()
    {
        return LessonButtonOpen;
    }

    public GameObject GetLessonResultsGameObject()
    {
        return LessonResults;
    }
}
