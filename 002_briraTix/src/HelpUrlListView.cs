/*
 * At start, builds one button per HelpUrlList entry by cloning a template button under the
 * template's own parent; each clone's text shows the entry title, and clicking the clone opens the
 * entry URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpUrlListView : MonoBehaviour
{
    [SerializeField] private HelpUrlList helpUrlList = null;
    [SerializeField] private GameObject prototypeButton = null;

    private void Start()
    {
        // The template stays hidden, so only the clones appear.
        prototypeButton.gameObject.SetActive(false);
        foreach (var it in helpUrlList.Items)
        {
            CreateButton(it);
        }
    }

    private void CreateButton(HelpUrlList.Item item)
    {
        GameObject newButton = Instantiate(prototypeButton, prototypeButton.transform.parent, false);
        newButton.GetComponentInChildren<Text>(true).text = item.Title;
        newButton.GetComponentInChildren<Button>(true).onClick.AddListener(() =>
        {
            Application.OpenURL(item.Url);
        });
        newButton.SetActive(true);
    }
}
