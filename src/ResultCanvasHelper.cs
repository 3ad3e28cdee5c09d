using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    /// <summary>
    /// A row of the result table (the inactive one is the template) and the canvas the table is on.
    /// </summary>
    public class ResultCanvasHelper : MonoBehaviour
    {
        public GameObject canvas;
        public Text actionName;
        public Text takt;
        public Text timeSpent;
        public Text useful;
        public Text progress;
        public Text succes;
    }
}
