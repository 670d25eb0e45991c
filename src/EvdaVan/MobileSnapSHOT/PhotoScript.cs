/*
 * Registers a photo when the airplane's collider enters this object's trigger. Start enables the
 * airplane collider after the demo's photo delay. A trigger hit while no demo start time remains
 * waits one frame. Then, unless the demo is ending, it appends an update entry for the photo whose
 * index is parsed from this object's name, and bumps the demo run count.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class PhotoScript : MonoBehaviour
    {
        #region method


        public Vector3 Position;

        private void Start()
        {
            // Each instance starts its own delay coroutine, and every one of them enables the same
            // shared airplane collider.
            StartCoroutine(delayAirplaneCollider());
        }

        // Update is called once per frame
        private void Update()
        {
        }

        private void OnTriggerEnter(Collider collider)
        {
            Debug.Log(gameObject.name + " collided with " + collider.gameObject.name);

            if (ConfigurationFilesLoader.AirplaneController_Instance.DemoStartRunTimeLeft == 0)
            {
                StartCoroutine(AddPhoto());
            }
        }

        /// <summary>
        /// Parses the number that follows "Photo id:". Example: "Photo id:12,legId:3,stripId:4"
        /// splits into "", "12", "3", "4", and pieces[1] gives 12; a name without these markers
        /// throws.
        /// </summary>
        private int GetPhotoNumber(string name)
        {
            var pieces = name.Split(new[] {"Photo id:", ",legId:", ",stripId:"}, StringSplitOptions.None);
            var station = pieces[1].Replace("Photo id", string.Empty);

            return int.Parse(station);
        }

        private IEnumerator delayAirplaneCollider()
        {
            yield return new WaitForSeconds(ConfigurationFilesLoader.DemoManager_Instance.DemoPhotoDelay);

            ConfigurationFilesLoader.AirplaneController_Instance.AirplaneCollider.enabled = true;
        }

        private IEnumerator AddPhoto()
        {
            yield return null;


            if (ConfigurationFilesLoader.AirplaneController_Instance.DemoEndStarted == false)
            {
                var indexPhoto = GetPhotoNumber(gameObject.name);
                var tmp = new FlightPlanPhotoPosition();
                var objectTransform = ConfigurationFilesLoader.AirplaneController_Instance.TrackupObjectTransform;
                // The stored position is the flattened form of the planned photo position, not
                // this object's transform.
                tmp.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[indexPhoto].GetFlatPosition();
                tmp.type = FlightPlanPhotoPosition.Type.Update;

                tmp.flagged = ConfigurationFilesLoader.SnapShotInteraction_Instance.IsFlag;
                if (tmp.flagged)
                    tmp.flagValue = -1;
                else
                    tmp.flagValue = 0;

                ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions.Add(tmp);
                ConfigurationFilesLoader.FlyPlanLoader_Instance.IsUpdatePhotos = true;
                ConfigurationFilesLoader.DemoManager_Instance.DemoRunCount++;
               
            }
        }

        #endregion method
    }
}
