/*
 * Builds page indicator dots from a prefab. allPages keeps every element ever created, while
 * pagesList holds only the currently shown ones, which SetActive highlights by idx. Extra elements
 * are hidden and reused rather than destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze
{
    public class Pagination : MonoBehaviour
    {
        public GameObject pagePrefab;
        List<PaginationElement> allPages = new List<PaginationElement>();
        List<PaginationElement> pagesList = new List<PaginationElement>();

        public void Init(int pages)
        {
            for (int i = 0; i < pages; i++)
            {
                var page = CreatePage(i);
                pagesList.Add(page);
                allPages.Add(page);
            }
            // The first page starts highlighted.
            SetActive(new[] { 0 });
        }


        /// <summary>
        /// Example: with 5 elements, UpdateAmount(3) shows idx 0 to 2 and hides 3 and 4; a later
        /// UpdateAmount(6) creates one new element and shows all six. The highlight is reset to
        /// page 0 each time.
        /// </summary>
        public void UpdateAmount(int pages)
        {
            if (pages > allPages.Count)
            {
                for (int i = allPages.Count; i < pages; i++)
                {
                    var page = CreatePage(i);
                    allPages.Add(page);
                }
            }

            pagesList.Clear();
            for (int i = 0; i < allPages.Count; i++)
            {
                var page = allPages[i];
                var activate = i < pages;
                page.idx = i;
                page.gameObject.SetActive(activate);
                if (activate)
                {
                    pagesList.Add(page);
                }
            }
            SetActive(new[] { 0 });
        }

        private PaginationElement CreatePage(int idx)
        {
            var page = Instantiate(pagePrefab, transform).GetComponent<PaginationElement>();
            page.Init(idx);
            return page;
        }

        /// <summary>
        /// Touches only shown pages, so hidden elements keep their previous state.
        /// </summary>
        public void SetActive(params int[] curPages)
        {
            foreach (var page in pagesList)
            {
                page.SetActive(curPages.Contains(page.idx));
            }
        }
    }
}
