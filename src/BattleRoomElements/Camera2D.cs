/*
 * Tracks a 2D view with a world position at the screen centre, a zoom factor and an optional
 * target it eases toward in Update. ComputeTranslation builds the world-to-screen matrix and
 * caches it, and GetTranslation only returns that cache, so it reflects the last
 * ComputeTranslation call. GetInverseTraslation is rebuilt on every call and maps screen points
 * back to world points.
 */
using System;
using Microsoft.Xna.Framework;

namespace YCOM.BattleRoomElements
{
    public class Camera2D
    {
        Vector2 viewportSize;
        public Vector2 CameraViewportSize { get { return viewportSize / zoom; } }
        float zoom = 1;
        Vector2 position = Vector2.Zero;
        Matrix cameraMatrix = Matrix.Identity;

        public Vector2? Target = null;
        public float TargetSlowness = 20;

        public Camera2D(Vector2 viewportSize)
        {
            this.viewportSize = viewportSize;
            // Starting at half the viewport puts world origin at the screen's top-left at zoom 1.
            position += viewportSize / 2;
        }
        public void Update()
        {
            if (Target.HasValue)
            {
                // Moves 1/TargetSlowness of the remaining gap per call: with 20, a 100-unit gap
                // shrinks to 95, then 90.25, never quite closing.
                Position += (Target.Value - Position) / TargetSlowness;
            }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector2 TopLeftCorner
        {
            get { return position - CameraViewportSize / 2; }
            set { position = value + CameraViewportSize / 2; }
        }
        public float Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                // Only this setter clamps at 0.1; LinearZoom writes the field directly.
                if (zoom < 0.1f) zoom = 0.1f;
            }
        }
        public float LinearZoom
        {
            get
            {
                // Base-2 logarithm of zoom: zoom 4 gives 2, and setting 2 gives zoom 4.
                return (float)Math.Log(zoom, 2);
            }
            set
            {
                zoom = (float)Math.Pow(2, value);
            }
        }

        public Matrix GetInverseTraslation()
        {
            return Matrix.CreateTranslation(new Vector3(-viewportSize * 0.5f, 0))
            * Matrix.CreateScale(new Vector3(Vector2.One * (1f / zoom), 1))
            * Matrix.CreateTranslation(new Vector3(position, 0));
        }
        public Matrix GetTranslation()
        {
            return cameraMatrix; 
        }

        public Matrix ComputeTranslation()
        {
            // Subtracting position, scaling, then adding half the viewport puts position exactly
            // at the screen centre.
            cameraMatrix = Matrix.CreateTranslation(new Vector3(-position, 0))
            * Matrix.CreateScale(new Vector3(Vector2.One * zoom, 1))
            * Matrix.CreateTranslation(new Vector3(viewportSize * 0.5f, 0));
            return cameraMatrix;
        }
    }
}
