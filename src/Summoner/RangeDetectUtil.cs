/*
 * Static helpers that turn a camera and a projection matrix into world-space frustum planes for
 * overlap tests with bounding boxes, and that recover a frustum's eight corners for drawing by
 * intersecting its planes three at a time.
 */
using UnityEngine;

namespace Summoner
{
    public class RangeDetectUtil
    {
        public static bool CheckInRenderRange(Camera camera, Bounds bounds)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
            return GeometryUtility.TestPlanesAABB(planes, bounds);
        }

        public static bool CheckInCustomRange(Camera camera, Matrix4x4 matrix4x4, Bounds bounds)
        {
            // Projection times world-to-camera yields planes in world space, so a world-space
            // Bounds can be tested directly.
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(matrix4x4 * camera.worldToCameraMatrix);
            return GeometryUtility.TestPlanesAABB(planes, bounds);
        }

        public static bool CheckInPreloadRange(Camera camera, float customFov, float customNear, float customFar, Bounds bounds)
        {
            Matrix4x4 mat = Matrix4x4.Perspective(customFov, camera.aspect, customNear, customFar);
            return CheckInCustomRange(camera, mat, bounds);
        }

        public static System.Collections.Generic.List<Vector3[]> CameraFrustumRange(Matrix4x4 mat4)
        {
            System.Collections.Generic.List<Vector3[]> vecs = new System.Collections.Generic.List<Vector3[]>();

            Vector3[] near = new Vector3[4];
            Vector3[] far = new Vector3[4];

			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mat4);

			// Unity returns planes as left, right, bottom, top, near, far; swapping 1 and 2 gives
			// left, bottom, right, top, so i and i + 1 are always adjacent sides and the loop
			// walks the corners in order.
			Plane p = planes[1];
			planes[1] = planes[2];
			planes[2] = p;

			for (int i = 0; i < 4; i++)
            {
                near[i] = Plane3Intersect(planes[4], planes[i], planes[(i + 1) % 4]);
                far[i] = Plane3Intersect(planes[5], planes[i], planes[(i + 1) % 4]);
            }

            vecs.Add(near);
            vecs.Add(far);

            return vecs;
        }

        // http://mathworld.wolfram.com/Plane-PlaneIntersection.html
        //平面相交求交点
        private static Vector3 Plane3Intersect(Plane p1, Plane p2, Plane p3)
        { //get the intersection point of 3 planes
            // Solves n·x + distance = 0 for all three planes: for x = 1, y = 2, z = 3 (distances
            // -1, -2, -3) the cross products are the unit axes, the denominator is 1 and the point
            // is (1, 2, 3). Parallel planes make the denominator zero.
            return (
                -p1.distance * Vector3.Cross(p2.normal, p3.normal) +
                -p2.distance * Vector3.Cross(p3.normal, p1.normal) +
                -p3.distance * Vector3.Cross(p1.normal, p2.normal)) /
                    (Vector3.Dot(p1.normal, Vector3.Cross(p2.normal, p3.normal)));
        }
    }
}
