using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Background map lines drawn under the flight plan. Sits on the scene object "Background
    /// Loader".
    /// </summary>
    public class BackgroundLoader : MonoBehaviour
    {
        [Serializable]
        public class BackgroundLine
        {
            public VectorLine line;
            public bool showInTrackup;
        }

        public List<BackgroundLine> lines = new List<BackgroundLine>();

        /// <summary>
        /// Nothing in the app reads background files, so no lines are loaded.
        /// </summary>
        public void LoadBackgrounds()
        {
        }

        /// <summary>
        /// Redraws the lines after the delay, once the view they are drawn for has settled.
        /// </summary>
        public void DelayUpdateBackgroundLines(float delay)
        {
            StartCoroutine(UpdateBackgroundLines(delay));
        }

        private IEnumerator UpdateBackgroundLines(float delay)
        {
            yield return new WaitForSeconds(delay);
            foreach (BackgroundLine line in lines)
            {
                line.line.Draw3D();
            }
        }
    }
}
