using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The strip's number shown at both of its ends. FlyPlanStrip.ScaleStripNumbers places and
    /// sizes the labels afterwards.
    /// </summary>
    public class StripNumber
    {
        public GameObject StartNumber;
        public GameObject EndNumber;

        /// <summary>
        /// Creates both labels flat at the strip's original ends, offsetY below the leg's height.
        /// </summary>
        public void InitStripNumbers(FlyPlanStrip strip, float offsetY)
        {
            StartNumber = CreateNumber(strip, "Start", strip.GetFlatOriginalStartPosition(), offsetY);
            EndNumber = CreateNumber(strip, "End", strip.GetFlatOriginalEndPosition(), offsetY);
        }

        private static GameObject CreateNumber(FlyPlanStrip strip, string end, Vector3 position, float offsetY)
        {
            GameObject number = new GameObject("Strip id:" + strip.id + ",sectionId:" + strip.sectionId + ",legId:" + strip.legId + ",userId:" + strip.userId + "-" + end + " Number");
            number.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsParent(strip.legId));
            number.transform.position = new Vector3(position.x, position.y - offsetY + strip.LegOffset.y, position.z);
            // Lying flat, readable from above.
            number.transform.rotation = Quaternion.Euler(90, 0, 0);
            number.AddComponent<MeshRenderer>();
            TextMesh text = number.AddComponent<TextMesh>();
            text.text = strip.displayString;
            text.anchor = TextAnchor.MiddleCenter;
            text.alignment = TextAlignment.Center;
            text.color = strip.lineColorInOverview;
            return number;
        }
    }
}
