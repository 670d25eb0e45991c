/*
 * Extension methods that get NGUI components from a GameObject or its children, and set the text
 * of a label.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class NGUIExtensions
    {
        public static TweenScale GetTweenScaleComponent(this GameObject go)
        {
            return go.GetComponent<TweenScale>();
        }

        /// <summary>
        /// The label on the object itself, else the first one below it.
        /// </summary>
        public static UILabel GetUILabelComponent(this GameObject go)
        {
            return go.GetComponentInChildren<UILabel>();
        }

        /// <summary>
        /// GetComponentInChildren returns null when no label is found, so an object with no label
        /// anywhere below it throws here.
        /// </summary>
        public static void SetUILabelText(this GameObject go, string text)
        {
            go.GetUILabelComponent().text = text;
        }

        public static UISprite FindChildUISprite(this GameObject go, string name)
        {
            return go.FindChildTransform(name).GetComponent<UISprite>();
        }
    }
}
