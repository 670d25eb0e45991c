using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The marker of a single-photo strip in the old strip display: a flat bar along the strip,
    /// one line width wide and one line width longer than the strip, so a strip of one photo shows
    /// as a square.
    /// </summary>
    public class SingleShotRenderer
    {
        private GameObject singleShotGo;
        private float length;

        public void CreateSingleShot(Transform parent, FlyPlanStrip strip, Vector3 position, float length)
        {
            this.length = length;
            singleShotGo = GameObject.CreatePrimitive(PrimitiveType.Cube);
            singleShotGo.name = "Single Shot id:" + strip.id + ",sectionId:" + strip.sectionId + ",legId:" + strip.legId + ",userId:" + strip.userId;
            singleShotGo.transform.SetParent(parent);
            singleShotGo.transform.position = position;
            singleShotGo.transform.rotation = Quaternion.LookRotation(strip.GetFlatDirection());
            singleShotGo.GetComponent<Renderer>().material.color = strip.lineColorInOverview;
            UpdateSingleShot(ConfigurationFilesLoader.FlyPlanLoader_Instance.PhotoLineWidth);
        }

        public void EnableSingleShot(bool enable)
        {
            singleShotGo.SetActive(enable);
        }

        public void UpdateSingleShot(float width)
        {
            singleShotGo.transform.localScale = new Vector3(width, 0.001f, length + width);
        }
    }
}
