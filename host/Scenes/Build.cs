/*
 * Creation helpers that the scene builders share. Obj makes a named object under an optional
 * parent at a local position, and the other helpers add sprites, text, colliders, tk2d cameras
 * with nine anchors, and paged-menu roots on top of it. Anchor finds one of the anchors that
 * Camera made, by name.
 */
using UnityEngine;

namespace Host
{
    /// <summary>Small helpers the scene builders share: objects, buttons and camera rigs.</summary>
    internal static class Build
    {
        internal static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            // The position is set after parenting, so x, y and z are relative to the parent, or
            // are world coordinates when there is no parent.
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        internal static T Add<T>(this GameObject go) where T : Component { return go.AddComponent<T>(); }

        internal static tk2dSprite Sprite(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
        {
            return Obj(name, parent, x, y, z).Add<tk2dSprite>();
        }

        internal static tk2dTextMesh Text(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
        {
            return Obj(name, parent, x, y, z).Add<tk2dTextMesh>();
        }

        /// <summary>A clickable item: a sprite with a collider, as the scenes' buttons are.</summary>
        internal static tk2dUIItem Button(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = Obj(name, parent, x, y, z);
            go.Add<tk2dSprite>();
            // A collider 200 by 200 and 10 deep gives the button its hit area; the tk2dUIItem is
            // added after the sprite and the collider.
            go.Add<BoxCollider>().size = new Vector3(200, 200, 10);
            return go.Add<tk2dUIItem>();
        }

        /// <summary>A tk2d camera with the standard anchors as children.</summary>
        internal static GameObject Camera(string name, GameObject parent = null, string tag = null)
        {
            GameObject cam = Obj(name, parent);
            if (tag != null) cam.tag = tag;
            cam.Add<tk2dCamera>();
            // Anchors sit at half the screen size from the camera: on a 1080 by 1920 screen w is
            // 540 and h is 960, so UpperLeft is at (-540, 960).
            float w = Screen.width / 2f, h = Screen.height / 2f;
            Obj("Anchor (UpperLeft)", cam, -w, h);
            Obj("Anchor (UpperCenter)", cam, 0, h);
            Obj("Anchor (UpperRight)", cam, w, h);
            Obj("Anchor (MiddleLeft)", cam, -w, 0);
            Obj("Anchor (MiddleCenter)", cam);
            Obj("Anchor (MiddleRight)", cam, w, 0);
            Obj("Anchor (LowerLeft)", cam, -w, -h);
            Obj("Anchor (LowerCenter)", cam, 0, -h);
            Obj("Anchor (LowerRight)", cam, w, -h);
            return cam;
        }

        /// <summary>A paged menu's root: the UI manager, the main camera and a full-screen drag surface behind the items.</summary>
        internal static GameObject PagedScreen(string name, out tk2dUIItem scroll)
        {
            GameObject root = Obj(name);
            root.Add<tk2dUIManager>();
            // The MainCamera tag makes this camera the one Camera.main returns, which
            // GameHost.Click falls back to when no camera encloses an item.
            Camera("Camera", root, "MainCamera").transform.localPosition = new Vector3(0, 0, -10);
            scroll = Button("ScrollButton", root, 0, 0, 10);
            // The scroll surface is resized from a button's 200 by 200 to the full screen.
            scroll.GetComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1);
            return root;
        }

        /// <summary>
        /// The which argument must be one of the nine anchor names that Camera creates, such as
        /// MiddleCenter.
        /// </summary>
        internal static GameObject Anchor(GameObject cam, string which) { return cam.transform.Find("Anchor (" + which + ")").gameObject; }
    }
}
