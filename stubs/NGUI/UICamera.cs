// Stand-in for NGUI's UI camera, layout and scrolling components and NGUITools, headless.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    static readonly List<UICamera> list = new List<UICamera>();

    // The touch being handled; null when the event did not come from a touch.
    public static MouseOrTouch currentTouch;

    public LayerMask eventReceiverMask = -1;
    public bool useKeyboard = true;
    public bool useController = true;

    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    // The enabled UI camera whose camera draws that layer.
    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera uiCamera in list)
        {
            Camera camera = uiCamera != null ? uiCamera.cachedCamera : null;
            if (camera != null && (camera.cullingMask & (1 << layer)) != 0)
            {
                return uiCamera;
            }
        }
        return null;
    }
}

// Lays out the active children in a row of cells once each time it is enabled, then disables itself.
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    void Update()
    {
        Reposition();
        enabled = false;
    }

    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(index * cellWidth, 0f, child.localPosition.z);
            index++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical
    }

    public Movement movement = Movement.Horizontal;

    // Set while a finger drags the content; headless only the host sets it.
    public bool isDragging { get; set; }

    public bool canMoveHorizontally
    {
        get { return movement != Movement.Vertical; }
    }

    public bool canMoveVertically
    {
        get { return movement != Movement.Horizontal; }
    }
}

// Springs the clipped panel above it so that a child sits at the panel's centre.
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null)
        {
            return;
        }
        Transform panelTransform = panel.cachedTransform;
        Vector3 offset = panelTransform.InverseTransformPoint(target.position);
        UIScrollView scrollView = panel.GetComponent<UIScrollView>();
        if (scrollView != null && !scrollView.canMoveHorizontally)
        {
            offset.x = 0f;
        }
        if (scrollView != null && !scrollView.canMoveVertically)
        {
            offset.y = 0f;
        }
        offset.z = 0f;
        SpringPanel.Begin(panel.cachedGameObject, panelTransform.localPosition - offset, springStrength);
    }
}

// Moves its object's local position toward target each frame, faster with more strength, then disables itself.
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
        {
            spring = go.AddComponent<SpringPanel>();
        }
        spring.target = pos;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }

    void Update()
    {
        Vector3 position = Vector3.Lerp(transform.localPosition, target, 1f - (float)Math.Exp(-strength * Time.deltaTime));
        if ((position - target).sqrMagnitude < 0.0001f)
        {
            position = target;
            enabled = false;
        }
        transform.localPosition = position;
    }
}

public static class NGUITools
{
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayer(child.gameObject, layer);
        }
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }
}
