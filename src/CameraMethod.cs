/*
 * Projects world-space boxes onto the screen, maps screen positions and rectangles into an
 * orthographic camera's world plane, sizes an orthographic view to a box, and merges the renderer
 * bounds of objects. BoundsToScreenRect does the projection that InWorldRect2D starts from, and
 * CalculateBounds is the building block that GetCombineBounds folds over a list.
 */
using Summoner;
using System.Collections.Generic;
using UnityEngine;

public static class CameraMethod
{
    /// <summary>
	/// 获取包围盒的屏幕坐标轴对齐的外接矩形
	/// </summary>
	public static Rect BoundsToScreenRect(this Camera camera, Bounds b)
    {
        //将世界坐标系中的包围盒外接矩形正确转换到屏幕坐标系
        Rect result = new Rect(0f, 0f, 0f, 0f);
        Vector3[] points = new Vector3[8];
        Vector3[] pointsout = new Vector3[8];

        //世界坐标系中的包围盒的八个角  
        points[0] = new Vector3(b.min.x, b.min.y, b.min.z);
        points[1] = new Vector3(b.max.x, b.min.y, b.min.z);
        points[2] = new Vector3(b.max.x, b.max.y, b.min.z);
        points[3] = new Vector3(b.min.x, b.max.y, b.min.z);

        points[4] = new Vector3(b.min.x, b.min.y, b.max.z);
        points[5] = new Vector3(b.max.x, b.min.y, b.max.z);
        points[6] = new Vector3(b.max.x, b.max.y, b.max.z);
        points[7] = new Vector3(b.min.x, b.max.y, b.max.z);

        //世界坐标系和屏幕坐标系之间的转换  
        Bounds b1 = new Bounds();
        for (int i = 0; i < 8; i++)
        {
            pointsout[i] = camera.WorldToScreenPoint(points[i]); //世界坐标系到屏幕坐标系
            if (i == 0)
            {
                // The screen box is seeded from the first projected corner instead of its default,
                // so the point (0,0,0) is not pulled into the result.
                b1 = new Bounds(pointsout[0], Vector3.zero);
            }
            b1.Encapsulate(pointsout[i]);//将某点包容进Bounds内
        }

        //屏幕上外接矩形的左下与右上角  
        result.xMin = b1.min.x;
        result.yMin = b1.min.y;
        result.xMax = b1.max.x;
        result.yMax = b1.max.y;

        return result;
    }

    /// <summary>
	/// 获取屏幕包围盒在正交相机的世界包围盒
	/// </summary>
	public static Rect InWorldRect2D(this Camera camera, Bounds bounds)
    {
        //计算正交摄像机位于世界坐标系中的外接矩形（在转换成其他坐标系后，矩形会被拉大拉宽，不精确）  
        Rect rect = BoundsToScreenRect(camera, bounds);

        Vector3[] temp = new Vector3[2];
        //靠左靠下的点  
        temp[0] = camera.ScreenToWorldPoint(new Vector3(rect.xMin + Screen.width / 2f, rect.yMin + Screen.height / 2f, 0f));
        //靠右靠上的点  
        temp[1] = camera.ScreenToWorldPoint(new Vector3(rect.xMax - Screen.width / 2f, rect.yMax - Screen.height / 2f, 0f));

        rect.xMin = temp[0].x;
        rect.yMin = temp[0].y;
        rect.xMax = temp[1].x;
        rect.yMax = temp[1].y;

        return rect;
    }

    /// <summary>
    /// 屏幕坐标转为正交摄像机世界坐标
    /// </summary>
    public static Vector3 ScreenToWorldPos2D(this Camera camera, Vector2 pos)
    {
        // Pixels become screen fractions centred on zero, with z holding the x fraction for now;
        // e.g. x 960 on a 1920-wide screen gives 0.
        Vector3 pos2 = new Vector3(0, pos.y / Screen.height, pos.x / Screen.width);
        pos2.z = pos.x / Screen.width - 0.5f;
        pos2.y = pos.y / Screen.height - 0.5f;

        float cameraR = camera.aspect;//正交摄像机长宽比
                                      //h,w是根据正交摄像机计算的  
        float h = camera.orthographicSize;
        float w = h * cameraR;

        float totalH = h * 2;
        float totalW = w * 2;

        // Fractions scale by the full view, 2 × orthographicSize high and aspect times that wide,
        // plus the camera position; z keeps the x fraction, not a depth.
        pos2.x = pos2.z * totalW + camera.transform.position.x;
        pos2.y = pos2.y * totalH + camera.transform.position.y;
        return pos2;
    }

    /// <summary>
    /// 计算正交摄像机最大区域
    /// </summary>
    public static float GetCameraMaxSize2D(this Camera camera, Bounds bounds)
    {
        // The height governs unless the width, over the camera's aspect, needs more.
        if (bounds.size.x / camera.aspect <= bounds.size.y)
        {

            // Scaling by 100, rounding and multiplying by 0.005 halves the extent at hundredth
            // precision: a height of 3.456 gives 346, then 1.73, matching orthographicSize as half
            // the vertical view.
            float max = Mathf.Abs(bounds.min.y - bounds.max.y) * 100;

            return Mathf.RoundToInt(max) * 0.005f;

        }
        else
        {

            float max = Mathf.Abs(bounds.min.x - bounds.max.x) * 100;

            // When the box is wider than the view's shape, its width divided by aspect gives the
            // required vertical extent.
            max = max / camera.aspect;

            return Mathf.RoundToInt(max) * 0.005f;

        }
    }
    /// <summary>
    /// 获取此物体及子物体包围盒
    /// </summary>
    public static Bounds CalculateBounds(GameObject go)
    {
        //遍历所有渲染器包围盒 并且合并三维盒结果 取得所有渲染器的视距
        Bounds b = new Bounds(go.transform.position, Vector3.zero);
        // The box starts as a point at the object's position, so that position is always inside
        // it, and an object with no renderers yields that zero-size box.
        Renderer[] rList = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rList)
        {
            if (r.GetComponent<ParticleSystem>() == null)
            {
                b.Encapsulate(r.bounds);
            }
        }
        return b;
    }
    /// <summary>
    /// 获取多个物体渲染器联合视距
    /// </summary>
    public static Bounds GetCombineBounds(List<GameObject> go)
    {
        // The list needs at least one object, as the first is read before the count is checked.
        Bounds bound = CalculateBounds(go[0]);
        if (go.Count == 1)
        {
            return bound;
        }

        for (int i = 1; i < go.Count; i++)
        {
            bound.Encapsulate(CalculateBounds(go[i]));
        }

        return bound;
    }
}
