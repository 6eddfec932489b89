/*
 * Tests bounding boxes against three frustums that share one camera's position, orientation and
 * aspect: the camera's own, a view range and a preload range, each with its own near, far, field
 * of view and orthographic size. Every check and gizmo builds a projection matrix that is
 * orthographic or perspective to match the camera's current mode. It passes that matrix to
 * RangeDetectUtil, where it is combined with the camera's world-to-camera matrix. _camera is only
 * set through the Camera property, so it must be assigned before any check runs; gizmo drawing
 * skips itself until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
    public class CameraView : MonoBehaviour
    {
        /// <summary>
        /// 摄像机
        /// </summary>
        private Camera _camera;
        /// <summary>
        /// transform
        /// </summary>
        private Transform _transform;
        /// <summary>
        /// 设置view范围摄像机近剪裁层
        /// </summary>
        [HideInInspector]
        public float viewNearDis = 3f;
        /// <summary>
        /// 设置view范围摄像机远剪裁层
        /// </summary>
        [HideInInspector]
        public float viewFarDis = 10f;
        /// <summary>
        /// 设置view范围摄像机的视野
        /// </summary>
        [HideInInspector]
        public float viewFov = 60f;
        /// <summary>
        /// Half-height of the view range in world units when the camera is orthographic; the
        /// half-width is this times the camera's aspect.
        /// </summary>
        [HideInInspector]
        public float viewOrthoSize = 1f;
        /// <summary>
        /// 设置view范围摄像机的近剪裁层颜色
        /// </summary>
        [HideInInspector]
        public Color viewColor = Color.green;
        /// <summary>
        /// 设置预加载范围摄像机近剪裁层
        /// </summary>
        [HideInInspector]
        public float preNearDis = 2f;
        /// <summary>
        /// 设置预加载范围摄像机远剪裁层
        /// </summary>
        [HideInInspector]
        public float preFarDis = 12f;
        /// <summary>
        /// 设置预加载范围摄像机的视野
        /// </summary>
        [HideInInspector]
        public float preFov = 70f;
        /// <summary>
        /// Preload counterpart of viewOrthoSize; with the other defaults (nearer near plane,
        /// farther far plane, wider field of view) it makes the preload range enclose the view
        /// range.
        /// </summary>
        [HideInInspector]
        public float preOrthoSize = 2f;
        /// <summary>
        /// 设置预加载范围摄像机的近剪裁层颜色
        /// </summary>
        [HideInInspector]
        public Color preColor = Color.yellow;
        /// <summary>
        /// 摄像机的近剪裁平面
        /// </summary>
        public float CamNear
        {
            get { return _camera.nearClipPlane; }
            set { _camera.nearClipPlane = value; }
        }
        /// <summary>
        /// 摄像机的远剪裁平面
        /// </summary>
        public float CamFar
        {
            get { return _camera.farClipPlane; }
            set { _camera.farClipPlane = value; }
        }
        /// <summary>
        /// 拍摄物间的视野角度
        /// </summary>
        public float CamFov
        {
            get { return _camera.fieldOfView; }
            set { _camera.fieldOfView = value; }
        }
        public float Aspect
        {
            get { return _camera.aspect; }
            set { _camera.aspect = value; }
        }
        public float OrthographicSize
        {
            get { return _camera.orthographicSize; }
            set { _camera.orthographicSize = value; }
        }
        public bool IsOrtho
        {
            get { return _camera.orthographic; }
            set { _camera.orthographic = value; }
        }
        /// <summary>
        /// 目标摄像机
        /// </summary>
        public Camera Camera
        {
            get { return _camera; }
            // A null assignment is ignored, leaving the previous camera and its cached transform
            // in place.
            set { if (value != null) { _camera = value; _transform = _camera.transform; } }
        }

        /// <summary>
        /// 判断物体是否在摄像机的渲染范围内
        /// </summary>
        /// <param name="bounds">物体包围盒</param>
        /// <returns>是否在</returns>
        public bool CheckInRenderRange(Bounds bounds)
        {
            Matrix4x4 mat;

            // In orthographic mode the box spans ±size × aspect across and ±size up and down: size
            // 1 with aspect 2 gives x in -2..2 and y in -1..1. Any overlap with the box counts as
            // inside, not just full containment.
            if (_camera.orthographic)
            {
                mat = Matrix4x4.Ortho(-OrthographicSize * Aspect, OrthographicSize * Aspect, -OrthographicSize, OrthographicSize, CamNear, CamFar);
            }
            else
            {
                mat = Matrix4x4.Perspective(CamFov, Aspect, CamNear, CamFar);
            }

            return RangeDetectUtil.CheckInCustomRange(Camera, mat, bounds);
        }

        /// <summary>
        /// 判断物体是否在绘制摄像机范围内
        /// </summary>
        /// <param name="bounds">物体包围盒</param>
        /// <returns>是否在</returns>
        public bool CheckInViewRange(Bounds bounds)
        {
            Matrix4x4 mat;

            // Only the aspect comes from the camera; near, far, FOV and size are the view range's
            // own.
            if (_camera.orthographic)
            {
                mat = Matrix4x4.Ortho(-viewOrthoSize * Aspect, viewOrthoSize * Aspect, -viewOrthoSize, viewOrthoSize, viewNearDis, viewFarDis);
            }
            else
            {
                mat = Matrix4x4.Perspective(viewFov, Aspect, viewNearDis, viewFarDis);
            }
           
            return RangeDetectUtil.CheckInCustomRange(Camera, mat, bounds);
        }

        /// <summary>
        /// 判断物体是否在预加载范围内
        /// </summary>
        /// <param name="bounds">物体包围盒</param>
        /// <returns>是否在</returns>
        public bool CheckInPreloadRange(Bounds bounds)
        {
            Matrix4x4 mat;

            // With default values the preload frustum encloses the view frustum in both modes, so
            // anything passing CheckInViewRange also passes here.
            if (_camera.orthographic)
            {
                mat = Matrix4x4.Ortho(-preOrthoSize * Aspect, preOrthoSize * Aspect, -preOrthoSize, preOrthoSize, preNearDis, preFarDis);
            }
            else
            {
                mat = Matrix4x4.Perspective(preFov, Aspect, preNearDis, preFarDis);
            }

            return RangeDetectUtil.CheckInCustomRange(Camera, mat, bounds);
        }

        void OnDrawGizmos()
        {
            // Grey is the camera's own frustum, followed by the view and preload ranges in their
            // set colours.
            if (_camera != null)
            {
                DrawCameraFrustum();
                DrawViewFrustum();
                DrawPreFrustum();
            }
        }
        /// <summary>
        /// 画出摄像机的视锥体
        /// </summary>
        private void DrawCameraFrustum()
        {
            Matrix4x4 mat;

            if (_camera.orthographic)
            {
                mat = Matrix4x4.Ortho(-OrthographicSize * Aspect, OrthographicSize * Aspect, -OrthographicSize, OrthographicSize, CamNear, CamFar);
            }
            else
            {
                mat = Matrix4x4.Perspective(CamFov, Aspect, CamNear, CamFar);
            }

            // Corners come back in world space because the planes are built from projection times
            // world-to-camera, as in CheckInCustomRange.
            List<Vector3[]> vecs = RangeDetectUtil.CameraFrustumRange(mat * _camera.worldToCameraMatrix);

            // Index 0 holds the near-plane corners and 1 the far ones, each ordered around its
            // rectangle.
            Vector3[] near = vecs[0];
            Vector3[] far = vecs[1];

            Gizmos.color = Color.grey;

            // Per corner: one near edge, one far edge and the side edge joining them; (i + 1) % 4
            // wraps corner 3 back to 0 to close each rectangle, 12 lines in all.
            for (int i = 0; i < 4; i++)
            {
                Gizmos.DrawLine(near[i], near[(i + 1) % 4]);
                Gizmos.DrawLine(far[i], far[(i + 1) % 4]);
                Gizmos.DrawLine(near[i], far[i]);
            }
        }
        /// <summary>
        /// 画出view范围摄像机的视锥体
        /// </summary>
        private void DrawViewFrustum()
        {
            // Same drawing as DrawCameraFrustum, using the view range's values and colour.
            Matrix4x4 mat;

            if (_camera.orthographic)
            {
                mat = Matrix4x4.Ortho(-viewOrthoSize * Aspect, viewOrthoSize * Aspect, -viewOrthoSize, viewOrthoSize, viewNearDis, viewFarDis);
            }
            else
            {
                mat = Matrix4x4.Perspective(viewFov, Aspect, viewNearDis, viewFarDis);
            }

            List<Vector3[]> vecs = RangeDetectUtil.CameraFrustumRange(mat * _camera.worldToCameraMatrix);

            Vector3[] near = vecs[0];
            Vector3[] far = vecs[1];

            Gizmos.color = viewColor;

            for (int i = 0; i < 4; i++)
            {
                Gizmos.DrawLine(near[i], near[(i + 1) % 4]);
                Gizmos.DrawLine(far[i], far[(i + 1) % 4]);
                Gizmos.DrawLine(near[i], far[i]);
            }
        }
        /// <summary>
        /// 画出预加载范围的摄像机的视锥体
        /// </summary>
        private void DrawPreFrustum()
        {
            // Same drawing again with the preload range's values and colour.
            Matrix4x4 mat;

            if (_camera.orthographic)
            {
                mat = Matrix4x4.Ortho(-preOrthoSize * Aspect, preOrthoSize * Aspect, -preOrthoSize, preOrthoSize, preNearDis, preFarDis);
            }
            else
            {
                mat = Matrix4x4.Perspective(preFov, Aspect, preNearDis, preFarDis);
            }

            List<Vector3[]> vecs = RangeDetectUtil.CameraFrustumRange(mat * _camera.worldToCameraMatrix);

            Vector3[] near = vecs[0];
            Vector3[] far = vecs[1];

            Gizmos.color = preColor;

            for (int i = 0; i < 4; i++)
            {
                Gizmos.DrawLine(near[i], near[(i + 1) % 4]);
                Gizmos.DrawLine(far[i], far[(i + 1) % 4]);
                Gizmos.DrawLine(near[i], far[i]);
            }
        }

        private Vector3[] GetCorners(float distance, float fov)
        {
            Vector3[] corners = new Vector3[4];
            float halfFOV = (fov * 0.5f) * Mathf.Deg2Rad;
            float aspect = _camera.aspect;
            float height = distance * Mathf.Tan(halfFOV);
            float width = height * aspect;

            corners[0] = _transform.position - _transform.right * width;
            corners[0] += _transform.up * height;
            corners[0] += _transform.forward * distance;

            corners[1] = _transform.position + _transform.right * width;
            corners[1] += _transform.up * height;
            corners[1] += _transform.forward * distance;

            corners[2] = _transform.position - _transform.right * width;
            corners[2] -= _transform.up * height;
            corners[2] += _transform.forward * distance;

            corners[3] = _transform.position + _transform.right * width;
            corners[3] -= _transform.up * height;
            corners[3] += _transform.forward * distance;

            return corners;
        }

    }
}
