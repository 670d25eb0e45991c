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

        public const string FileName = "background.txt";

        public List<BackgroundLine> lines = new List<BackgroundLine>();

        /// <summary>
        /// Below the flight plan's layers, which reach down to 0.4 under FlyPlanStrip.Height.
        /// </summary>
        public float Height = -1f;

        /// <summary>
        /// Each line of the background file, when the server sent one, is a map line: whether it
        /// also shows in track-up (true/false), then its points as normalized east north pairs. A
        /// line that cannot be read is logged and skipped.
        /// </summary>
        public void LoadBackgrounds()
        {
            FlyPlanLoader.ReadLines(FileName, "BackgroundLoader.LoadBackgrounds", ReadLine);
        }

        private void ReadLine(string[] fields)
        {
            if (fields.Length == 0)
            {
                return;
            }
            bool showInTrackup = bool.Parse(fields[0]);
            Vector3[] points = new Vector3[(fields.Length - 1) / 2];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = Position.NormlizedToVector3(fields[2 * i + 1], fields[2 * i + 2]) + Vector3.up * Height;
            }
            VectorLine line = new VectorLine("Background Line " + lines.Count, points, Color.gray, null, 1f, LineType.Continuous, Joins.Weld);
            line.vectorObject.transform.SetParent(transform, false);
            line.Draw3D();
            lines.Add(new BackgroundLine { line = line, showInTrackup = showInTrackup });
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
