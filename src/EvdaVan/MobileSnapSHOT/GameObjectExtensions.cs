using System.Collections.Generic;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Paints the renderer with one colour through a 2x2 point-filtered texture, so every UV
        /// samples it. Shared puts the material on sharedMaterial, so copies made from this object
        /// keep using it.
        /// </summary>
        public static void setColor(this GameObject go, Color32 color, bool shared = false)
        {
            setTexture(go, new Color32[] { color, color, color, color }, "Color " + color, shared).color = color;
        }

        /// <summary>
        /// Two colours picked by u: below 0.5 samples color1 and from 0.5 on samples color2, e.g.
        /// UV (0.2, 0.2) gives color1 and (0.9, 0.9) gives color2.
        /// </summary>
        public static void setColors(this GameObject go, Color32 color1, Color32 color2, bool shared)
        {
            setTexture(go, new Color32[] { color1, color2, color1, color2 }, "Colors " + color1 + " " + color2, shared);
        }

        /// <summary>
        /// Three colours: v from 0.5 on samples the border colour, e.g. UV (0.9, 0.9); below it u
        /// picks the side, (0.1, 0.4) gives the left colour and (0.9, 0.4) the right colour.
        /// </summary>
        public static void setColors(this GameObject go, Color32 leftColor, Color32 rightColor, Color32 borderColor)
        {
            setTexture(go, new Color32[] { leftColor, rightColor, borderColor, borderColor },
                "Colors " + leftColor + " " + rightColor + " " + borderColor, false);
        }

        // Pixels go row by row from the bottom left: 0 and 1 are v < 0.5, 2 and 3 are v >= 0.5.
        // The material is named by its colours.
        private static Material setTexture(GameObject go, Color32[] pixels, string name, bool shared)
        {
            Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.filterMode = FilterMode.Point;
            texture.SetPixels32(pixels, 0);
            texture.Apply();
            Material material = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = texture, name = name };
            Renderer renderer = go.GetComponent<Renderer>();
            if (shared)
            {
                renderer.sharedMaterial = material;
            }
            else
            {
                renderer.material = material;
            }
            return material;
        }

        public static void SetPositionY(this GameObject go, float y)
        {
            go.transform.SetPositionY(y);
        }

        public static void SetPositionY(this Transform transform, float y)
        {
            Vector3 position = transform.position;
            position.y = y;
            transform.position = position;
        }

        public static void SetPosition(this GameObject go, Vector3 position)
        {
            go.transform.position = position;
        }

        public static void SetRotation(this GameObject go, Quaternion rotation)
        {
            go.transform.rotation = rotation;
        }

        public static void SetLocalPosition(this GameObject go, Vector3 localPosition)
        {
            go.transform.localPosition = localPosition;
        }

        public static void SetLocalPositionY(this Transform transform, float y)
        {
            Vector3 localPosition = transform.localPosition;
            localPosition.y = y;
            transform.localPosition = localPosition;
        }

        public static void ResetLocalPosition(this GameObject go)
        {
            go.transform.localPosition = Vector3.zero;
        }

        public static void SetLocalEulers(this GameObject go, Vector3 localEulers)
        {
            go.transform.localEulerAngles = localEulers;
        }

        public static void SetLocalEulerX(this Transform transform, float x)
        {
            Vector3 localEulers = transform.localEulerAngles;
            localEulers.x = x;
            transform.localEulerAngles = localEulers;
        }

        public static void SetLocalScale(this GameObject go, Vector3 localScale)
        {
            go.transform.localScale = localScale;
        }

        public static void SetLocalScaleX(this GameObject go, float x)
        {
            Vector3 localScale = go.transform.localScale;
            localScale.x = x;
            go.transform.localScale = localScale;
        }

        /// <summary>
        /// Local position, rotation and scale back to identity, so the object sits on its parent.
        /// </summary>
        public static void ResetTransform(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Keeps the world position, as assigning transform.parent does.
        /// </summary>
        public static void SetParent(this GameObject go, GameObject parent)
        {
            go.transform.parent = parent.transform;
        }

        /// <summary>
        /// The first descendant with the name, looking at each child before its own children.
        /// Null when there is none.
        /// </summary>
        public static Transform FindChildTransform(this GameObject go, string name)
        {
            return findChildTransform(go.transform, name);
        }

        private static Transform findChildTransform(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                Transform found = findChildTransform(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static GameObject GetChildGameObject(this GameObject go, int index)
        {
            return go.transform.GetChild(index).gameObject;
        }

        public static GameObject GetChildGameObject(this Transform transform, int index)
        {
            return transform.GetChild(index).gameObject;
        }

        /// <summary>
        /// The direct children, in order.
        /// </summary>
        public static List<GameObject> GetChildrenList(this GameObject go)
        {
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                children.Add(go.transform.GetChild(i).gameObject);
            }
            return children;
        }

        public static void DestroyAllChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
