/*
 * Builds a tree of labeled UI panels under inspectorScrollPanel that mirrors the descendants of a
 * scene-graph root found by name, each panel linked back to its object through ReferenceSaver.
 * _openedObjects records which rows are expanded and survives rebuilds, while savedHighlights
 * records highlighted objects and drives white Outline components. Clicks expand or collapse rows
 * and update pb_Selection, and Search reopens rows whose transform names contain the query.
 * Building is deferred by coroutines, and RebuildInspector without arguments restarts that delayed
 * build.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GILES.Interface
{
    public class pb_Hierarchy : pb_MonoBehaviourSingleton<pb_Hierarchy>
    {
        public GameObject inspectorScrollPanel;
        private GameObject hierarchyRoot;
        private List<GameObject> savedHighlights = new List<GameObject>();

        private void Start()
        {
            StartCoroutine(DelayedStart());
        }

        private IEnumerator DelayedStart()
        {
            // The root is looked up only after 0.1 s; GameObject.Find returns null when no active
            // object has that name.
            yield return new WaitForSeconds(0.1f);

            hierarchyRoot = GameObject.Find("Level Editor SceneGraph Root");

            int count = 0;
            // Indent 0 means the root itself gets no panel, only its descendants do.
            DisplayObjectTreeHelper(hierarchyRoot, 0, ref count);
        }

        public void Search(string text)
        {
            // Clearing _openedObjects makes the rebuild collapse every row below the top level
            // before matches are reopened; no selection is passed, so no outlines are drawn.
            _openedObjects.Clear();
            ClearInspector();
            int count = 0;
            DisplayObjectTreeHelper(hierarchyRoot, 0, ref count);

            // An empty query leaves only the collapsed tree, and matching is case-sensitive.
            if (text == "")
                return;

            // Passing true includes inactive transforms, so rows hidden inside collapsed panels
            // are still matched.
            foreach (var panel in inspectorScrollPanel.GetComponentsInChildren<Transform>(true).Where(x => x.name.Contains(text)))
            {
                // A matching row records its referenced scene object as opened; any other matching
                // transform records its own UI object.
                _openedObjects.Add(panel.GetComponent<ReferenceSaver>() ? panel.GetComponent<ReferenceSaver>().Reference : panel.gameObject);
                panel.gameObject.SetActive(true);
                // GetComponentsInParent includes the match itself, so its whole ancestor chain is
                // activated and it becomes visible.
                foreach (var parent in panel.GetComponentsInParent<Transform>(true))
                    parent.gameObject.SetActive(true);
            }
        }

        internal void ToggleHierarchy(GameObject panel, GameObject selectable = null)
        {
            // With Left Shift held, membership in savedHighlights decides whether the object is
            // removed from or added to pb_Selection; otherwise it replaces the selection.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                if (savedHighlights.Contains(selectable))
                    pb_Selection.RemoveFromSelection(selectable);
                else
                    pb_Selection.AddToSelection(selectable);
            }
            else
            {
                pb_Selection.SetSelection(selectable);
            }

            // An opened row collapses only when savedHighlights already holds its object;
            // otherwise the click leaves it expanded.
            if (_openedObjects.Contains(selectable))
            {
                if (!savedHighlights.Contains(selectable))
                    return;

                _openedObjects.Remove(selectable);
                foreach (var child in panel.GetComponentsInChildren<Transform>(true))
                {
                    // Collapsing hides every descendant except the panel itself and objects named
                    // Label Field, so the row keeps its label.
                    if (child.gameObject != panel && child.name != "Label Field")
                        child.gameObject.SetActive(false);
                }
            }
            else
            {
                _openedObjects.Add(selectable);
                // Expanding activates every descendant, including deeper rows that had been
                // collapsed on their own.
                foreach (var child in panel.GetComponentsInChildren<Transform>(true))
                    child.gameObject.SetActive(true);
            }
        }

        public void HighlightSelected(GameObject selection)
        {
            // No duplicate check is made, and RemoveSelected drops only one occurrence per call.
            savedHighlights.Add(selection);
            HighlightSelected(inspectorScrollPanel.transform, savedHighlights);
        }

        public void RemoveSelected(GameObject selection)
        {
            savedHighlights.Remove(selection);
            HighlightSelected(inspectorScrollPanel.transform, savedHighlights);
        }

        /// <summary>
        /// Each call handles two levels, rows as child and their children as subChild, then
        /// recurses from each subChild, so every depth is reached once.
        /// </summary>
        private void HighlightSelected(Transform panel, List<GameObject> selection)
        {
            foreach (Transform child in panel.transform)
            {
                if (child.GetComponent<ReferenceSaver>())
                {
                    if (selection.Contains(child.GetComponent<ReferenceSaver>().Reference))
                    {
                        if (!child.gameObject.GetComponent<Outline>())
                        {
                            Outline outline = child.gameObject.AddComponent<Outline>();
                            outline.effectColor = Color.white;
                            outline.effectDistance = Vector2.one;
                        }

                        child.gameObject.SetActive(true);
                        foreach (var parent in child.GetComponentsInParent<Transform>(true))
                            parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        DestroyImmediate(child.gameObject.GetComponent<Outline>());
                    }
                }

                foreach (Transform subChild in child)
                {
                    if (subChild.GetComponent<ReferenceSaver>())
                    {
                        if (selection.Contains(subChild.GetComponent<ReferenceSaver>().Reference))
                        {
                            if (!subChild.GetComponent<Outline>())
                            {
                                Outline outline = subChild.gameObject.AddComponent<Outline>();
                                outline.effectColor = Color.white;
                                outline.effectDistance = Vector2.one;
                            }

                            if (!subChild.gameObject.activeSelf)
                                subChild.gameObject.SetActive(true);
                            // Ancestors come from child, which includes child itself, so with the
                            // line above the chain up to subChild is active.
                            foreach (var parent in child.GetComponentsInParent<Transform>(true))
                                parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            DestroyImmediate(subChild.gameObject.GetComponent<Outline>());
                        }
                    }
                    HighlightSelected(subChild, selection);
                }
            }
        }

        /// <summary>
        /// Holds scene objects whose rows are expanded, plus the UI objects Search adds for matches
        /// without a ReferenceSaver.
        /// </summary>
        private readonly List<GameObject> _openedObjects = new List<GameObject>();

        /// <summary>
        /// Returns true when at least one panel was created below go. currentCount counts every
        /// visited object including go, so a root with two childless children ends at 3.
        /// </summary>
        private bool DisplayObjectTreeHelper(GameObject go, int indent, ref int currentCount, GameObject parentPanel = null, bool closed = false, List<GameObject> selection = null)
        {
            bool validObject = false;
            currentCount++;

            if (indent != 0)
            {
                // The label is RenameObject.NewName when that component exists with a non-empty
                // name, otherwise go.name, uppercased in both cases.
                GameObject panel = pb_GUIUtility.CreateLabeledVerticalPanel(go.GetComponent<RenameObject>() ? string.IsNullOrEmpty(go.GetComponent<RenameObject>().NewName) ? go.name.ToUpper() : go.GetComponent<RenameObject>().NewName.ToUpper() : go.name.ToUpper());
                panel.GetComponent<VerticalLayoutGroup>().padding = new RectOffset(8, 4, 4, 4);
                DragAndDropCell cell = panel.AddComponent<DragAndDropCell>();
                cell.unlimitedSource = true;
                cell.cellType = DragAndDropCell.CellType.Swap;
                // Both colors are white at alpha 16/255, about 6%, so empty and full cells look
                // alike.
                cell.empty = new Color(1, 1, 1, 16.0f / 255.0f);
                cell.full = new Color(1, 1, 1, 16.0f / 255.0f);
                cell.ignoreColor = false;

                panel.AddComponent<DragAndDropItem>();
                panel.AddComponent<OnDraggedEventHierarchy>();

                // Nested rows are parented to their parent's panel, which lets collapse, Search
                // and highlighting reach them as descendants.
                panel.transform.SetParent(parentPanel ? parentPanel.transform : inspectorScrollPanel.transform);
                panel.AddComponent<ClickAction>();
                panel.AddComponent<Button>().transition = Selectable.Transition.None;
                if (selection != null && selection.Contains(go) && !panel.GetComponent<Outline>())
                {
                    Outline outline = panel.AddComponent<Outline>();
                    outline.effectColor = Color.white;
                    outline.effectDistance = Vector2.one;
                }

                // ClickAction, Search and HighlightSelected all map a row back to its scene object
                // through this reference.
                panel.AddComponent<ReferenceSaver>().Reference = go;

                // closed is true unless the parent object is in _openedObjects; top-level rows
                // receive false and always start visible.
                panel.SetActive(!closed);

                validObject = true;

                for (int i = 0; i < go.transform.childCount; i++)
                    DisplayObjectTreeHelper(go.transform.GetChild(i).gameObject, indent + 1, ref currentCount, panel, !_openedObjects.Contains(go), selection);
            }
            else
            {
                for (int i = 0; i < go.transform.childCount; i++)
                    if (DisplayObjectTreeHelper(go.transform.GetChild(i).gameObject, indent + 1, ref currentCount, null, false, selection))
                        validObject = true;
            }
            return validObject;
        }

        /// <summary>
        /// When go is not null, go itself gets no panel and its descendants become top-level rows;
        /// savedHighlights is passed so selected rows are outlined while being built.
        /// </summary>
        public void RebuildInspector(GameObject go)
        {
            ClearInspector();

            if (go == null)
                go = hierarchyRoot;

            int count = 0;
            DisplayObjectTreeHelper(go, 0, ref count, null, false, savedHighlights);
        }

        public void RebuildInspector()
        {
            ClearInspector();
            // This also stops a pending DelayedStart or DelayedRebuild, so quick repeated calls
            // end in a single delayed build.
            StopAllCoroutines();
            StartCoroutine(DelayedRebuild());
        }

        private IEnumerator DelayedRebuild()
        {
            yield return new WaitForSeconds(0.1f);

            // Clearing again after the wait removes panels created during it, for example by
            // RebuildInspector(GameObject).
            ClearInspector();

            yield return new WaitForEndOfFrame();

            // A rebuild soon after Start stops DelayedStart before it has found the root.
            if (hierarchyRoot == null)
                hierarchyRoot = GameObject.Find("Level Editor SceneGraph Root");
            int currentCount = 0;
            // Without a selection list this build adds no outlines. If the root has no children
            // yet, one retry follows 0.5 s later, with currentCount carrying on from the first
            // attempt.
            if (!DisplayObjectTreeHelper(hierarchyRoot, 0, ref currentCount))
            {
                yield return new WaitForSeconds(0.5f);
                DisplayObjectTreeHelper(hierarchyRoot, 0, ref currentCount);
            }
        }

        private void ClearInspector()
        {
            // The check lets clearing run before inspectorScrollPanel is assigned.
            if (inspectorScrollPanel)
            {
                foreach (Transform child in inspectorScrollPanel.transform)
                    pb_ObjectUtility.Destroy(child.gameObject);
            }
        }

        public void ToggleInspector(bool show)
        {

        }
    }
}
