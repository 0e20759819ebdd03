// Small working replacement for the TouchScript gestures the scripts use, recognised from the
// stand-in's Input (the mouse): a press counts for a gesture when the first collider under the
// pointer, seen from Camera.main, is the gesture's object or one of its children. Written for this
// project from the scripts' calls; not the library's code.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// Each gesture's Update follows one mouse press that begins on its object: the press calls
    /// Began, each later frame updates previousPosition and currentPosition, a changed position
    /// calls Moved, and the release calls Ended. TapGesture and FlickGesture decide in Ended
    /// whether to raise their event. SimplePanGesture raises PanStarted once the pointer has moved
    /// MovementThreshold from the start, then Panned on each move, and PanCompleted on release if a
    /// pan began.
    /// </summary>
    public abstract class Gesture : MonoBehaviour
    {
        protected bool tracking;
        protected Vector2 startPosition, previousPosition, currentPosition;
        protected float startTime;

        /// <summary>The transform under the pointer.</summary>
        static Transform PressTarget()
        {
            Camera cam = Camera.main;
            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit)) return hit.transform;
            return null;
        }

        void Update()
        {
            Vector2 pointer = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                Transform target = PressTarget();
                tracking = false;
                for (Transform t = target; t != null; t = t.parent)
                    if (t == transform) tracking = true;
                if (tracking)
                {
                    startPosition = previousPosition = currentPosition = pointer;
                    startTime = Time.time;
                    Began();
                }
                return;
            }
            if (!tracking) return;
            previousPosition = currentPosition;
            currentPosition = pointer;
            if (Input.GetMouseButtonUp(0))
            {
                tracking = false;
                Ended();
            }
            else if (currentPosition != previousPosition) Moved();
        }

        void OnDisable() { tracking = false; }

        protected virtual void Began() { }
        protected virtual void Moved() { }
        protected virtual void Ended() { }
    }

    public class TapGesture : Gesture
    {
        public float DistanceLimit = 10f;

        public event EventHandler<EventArgs> Tapped;

        protected override void Ended()
        {
            if ((currentPosition - startPosition).magnitude <= DistanceLimit && Tapped != null) Tapped(this, EventArgs.Empty);
        }
    }

    public class FlickGesture : Gesture
    {
        public float FlickTime = 0.3f;
        public float MinDistance = 30f;

        public event EventHandler<EventArgs> Flicked;

        public Vector2 ScreenFlickVector { get; private set; }

        protected override void Ended()
        {
            Vector2 move = currentPosition - startPosition;
            if (Time.time - startTime > FlickTime || move.magnitude < MinDistance) return;
            ScreenFlickVector = move;
            if (Flicked != null) Flicked(this, EventArgs.Empty);
        }
    }
}

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : Gesture
    {
        public float MovementThreshold = 10f;
        bool panning;

        public event EventHandler<EventArgs> PanStarted;
        public event EventHandler<EventArgs> Panned;
        public event EventHandler<EventArgs> PanCompleted;

        public Vector3 ProjectionNormal = Vector3.up;

        public Vector2 NormalizedScreenPosition { get { return Normalized(currentPosition); } }
        public Vector2 PreviousNormalizedScreenPosition { get { return Normalized(previousPosition); } }

        /// <summary>The pointer's move on the plane through the object with ProjectionNormal, in the parent's space.</summary>
        public Vector3 LocalDeltaPosition
        {
            get
            {
                Vector3 delta = OnPlane(currentPosition) - OnPlane(previousPosition);
                return transform.parent == null ? delta : transform.parent.InverseTransformDirection(delta);
            }
        }

        static Vector2 Normalized(Vector2 p) { return new Vector2(p.x / Screen.width, p.y / Screen.height); }

        Vector3 OnPlane(Vector2 screen)
        {
            Ray ray = Camera.main.ScreenPointToRay(screen);
            float denom = Vector3.Dot(ray.direction, ProjectionNormal);
            if (Mathf.Abs(denom) < 1e-6f) return transform.position;
            return ray.GetPoint(Vector3.Dot(transform.position - ray.origin, ProjectionNormal) / denom);
        }

        protected override void Began() { panning = false; }

        protected override void Moved()
        {
            if (!panning)
            {
                if ((currentPosition - startPosition).magnitude < MovementThreshold) return;
                panning = true;
                if (PanStarted != null) PanStarted(this, EventArgs.Empty);
            }
            if (Panned != null) Panned(this, EventArgs.Empty);
        }

        protected override void Ended()
        {
            if (currentPosition != previousPosition) Moved();
            if (panning && PanCompleted != null) PanCompleted(this, EventArgs.Empty);
            panning = false;
        }

        void OnDisable()
        {
            tracking = false;
            panning = false;
        }
    }
}
