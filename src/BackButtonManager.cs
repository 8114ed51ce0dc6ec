/*
 * Sends the Escape key, which is the Android back button, to one UI page. Init walks each canvas
 * hierarchy depth-first and collects every non-tab UIPage, then reverses the list so that later
 * and deeper pages come first. When Escape is pressed, unless global input is disabled, only the
 * first page in that order that is active in the hierarchy receives OnAndroidBackButtonPressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackButtonManager : MonoBehaviour
{
    private List<UIPage> allPages = new List<UIPage>(16);


    /// <summary>
    /// Appends to allPages without clearing it, so a second call adds the same pages again.
    /// </summary>
    public void Init(params Canvas[] canvas)
    {
        for (int i = 0; i < canvas.Length; i++)
        {
            GetPagesList(canvas[i].transform, allPages);
        }
        allPages.Reverse();
    }

    private void GetPagesList(Transform root, List<UIPage> list)
    {
        UIPage topPage = root.GetComponent<UIPage>();
        if (topPage != null && topPage.Type != PageType.Tab)
        {
            list.Add(topPage);
        }
        int childCount = root.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GetPagesList(root.GetChild(i), list);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!InputManager.GetGlobalInputEnabled())
            {
                return;
            }

            int count = allPages.Count;
            for (int i = 0; i < count; i++)
            {
                if (allPages[i].gameObject.activeInHierarchy)
                {
                    allPages[i].OnAndroidBackButtonPressed();
                    break;
                }
            }
        }
    }
}
