using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Per-photo state for an altitude triangle and its countdown label; target values are stored
    /// here and pushed to the scene objects by the update methods.
    /// </summary>
    [System.Serializable]
    public class MslTriangle
    {
        public int photoId = -1;
        public string countDownText = "";
        public float msl = 0;
        public GameObject triangleGameObject = null;
        public GameObject textGameObject = null;

        public Vector3 position = Vector3.zero;
        public Vector3 triangleRotation = Vector3.zero;
        public Vector3 textRotation = Vector3.zero;
        public Vector3 triangleScale = Vector3.one;
        public Vector3 textScale = Vector3.one;
        public MslTrianglesDisplayer.TriangleOrientation orientation = MslTrianglesDisplayer.TriangleOrientation.None;
        public bool showTriangle = false;

        /// <summary>
        /// Applies the defaults to the objects and hides them before dropping the references, so
        /// the objects keep a neutral pose; countDownText, msl and showTriangle are left untouched.
        /// </summary>
        public void reset()
        {
            photoId = -1;
            position = Vector3.zero;
            triangleRotation = Vector3.zero;
            textRotation = Vector3.zero;
            triangleScale = Vector3.one;
            textScale = Vector3.one;
            orientation = MslTrianglesDisplayer.TriangleOrientation.None;
            updateTriangle();
            updateText();
            showHideTriangle(false);
            showHideText(false);
            triangleGameObject = null;
            textGameObject = null;
        }

        public void updateTriangle()
        {
            if (triangleGameObject == null)
                return;
            // Each property is written only when it differs from the target, which skips transform
            // changes when nothing moved.
            if (triangleGameObject.transform.localScale != triangleScale)
            {
                triangleGameObject.transform.localScale = Vector3.one; //need to reset it in order to be able to update it if necessary.
                triangleGameObject.transform.localScale = triangleScale;
            }
            // World euler angles are compared with the stored ones, so an equivalent angle read
            // back in another form, such as -90 against 270, counts as a change and triggers a
            // rewrite.
            if (triangleGameObject.transform.rotation.eulerAngles != triangleRotation)
            {
                triangleGameObject.transform.rotation = Quaternion.identity; //need to reset it in order to be able to update it if necessary.
                // Rotating from identity in world space sets the absolute rotation to
                // triangleRotation instead of adding to the current one.
                triangleGameObject.transform.Rotate(triangleRotation);
            }
            if (triangleGameObject.transform.position != position)
            {
                triangleGameObject.transform.position = Vector3.zero; //need to reset it in order to be able to update it if necessary.
                triangleGameObject.transform.position = position;
            }
        }

        public void updateText()
        {
            if (textGameObject == null)
                return;
            if (textGameObject.transform.localScale != textScale)
            {
                textGameObject.transform.localScale = Vector3.one; //need to reset it in order to be able to update it if necessary.
                textGameObject.transform.localScale = textScale;
            }
            if (textGameObject.transform.rotation.eulerAngles != textRotation)
            {
                textGameObject.transform.rotation = Quaternion.identity; //need to reset it in order to be able to update it if necessary.
                textGameObject.transform.Rotate(textRotation);
            }
            // Text and triangle share one position, so the label sits at the triangle's spot.
            if (textGameObject.transform.position != position)
            {
                textGameObject.transform.position = Vector3.zero; //need to reset it in order to be able to update it if necessary.
                textGameObject.transform.position = position;
            }
        }

        public void showHideTriangle(bool show)
        {
            if (triangleGameObject == null)
                return;
            // activeInHierarchy is false under an inactive parent too, so SetActive(true) may run
            // while the object stays hidden.
            if (show && !triangleGameObject.activeInHierarchy)
            {
                triangleGameObject.SetActive(true);
            }
            else if (!show && triangleGameObject.activeSelf)
            {
                triangleGameObject.SetActive(false);
            }
        }

        public void showHideText(bool show)
        {
            if (textGameObject == null)
                return;
            if (show && !textGameObject.activeInHierarchy)
            {
                textGameObject.SetActive(true);
            }
            else if (!show && textGameObject.activeSelf)
            {
                textGameObject.SetActive(false);
            }
        }
    }
}
