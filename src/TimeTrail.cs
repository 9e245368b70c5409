/*
 * Builds a camera-facing ribbon mesh behind a moving object. While emit is on, Update adds a point
 * when the object has moved past minVertexDistance and the path bends more than maxAngle or the
 * step exceeds maxVertexDistance; otherwise it drags the newest point along. Points older than
 * lifeTime are dropped from the front and recycled through a static pool shared by all trails. The
 * mesh sits on a separate unparented GameObject made in OnEnable and destroyed in OnDisable. It is
 * rebuilt when thrust is positive, when the ends move on screen, or after maxRebuildTime, with
 * colors and sizes interpolated over each point's age.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeTrail : MonoBehaviour {
    /// <summary>
    /// One trail sample. lineBreak marks the last point before emission stopped, so no quad joins
    /// it to the next point.
    /// </summary>
    public class Point {
        public float timeCreated;
        public Vector3 position;
        public Vector3 velocity;
        public bool lineBreak;

        public Point() {

        }

        public void Clear() {
            timeCreated = 0;
            position = Vector3.zero;
            velocity = Vector3.zero;
            lineBreak = false;
        }
    }

    public float lifeTime = 1.0f;
    public float uvLengthScale = 0.01f;
    public bool higherQualityUVs = true;
    public int movePixelsForRebuild = 6;
    public float maxRebuildTime = 0.1f;
    public float minVertexDistance = 0.1f;
    public float maxVertexDistance = 10.0f;
    public float maxAngle = 3.0f;
    public Material material;
    public bool emit = true;
    public Color[] colors;
    public float[] sizes;
    public bool autoDestruct;
    private GameObject o;
    /// <summary>
    /// Oldest point first, newest last. Creation times never decrease along the list, which lets
    /// expiry stop at the first young point.
    /// </summary>
    private LinkedList<Point> points = new LinkedList<Point>();
    private Vector3 lastPosition;
    private Vector3 lastCameraPosition1;
    private Vector3 lastCameraPosition2;
    private float lastRebuildTime;
    private bool lastFrameEmit = true;

    public float thrust;
    public float dampPerSecond;

    /// <summary>
    /// Created lazily by the first GetPoint. Points only come from GetPoint, so the stack exists by
    /// the time PoolPoint runs.
    /// </summary>
    private static Stack<Point> _pointPool;
    private bool resetNextTime;
    /// <summary>
    /// Deferred: the next Update drains every point and then clears the flag.
    /// </summary>
    public void ClearTrail() {
        resetNextTime = true;
    }

    private static Point GetPoint() {
        if (_pointPool == null)
            _pointPool = new Stack<Point>();
        else if (_pointPool.Count > 0) {
            var p = _pointPool.Pop();
            p.Clear();
            return p;
        }
        return new Point();
    }

    private static void PoolPoint(Point p) {
        _pointPool.Push(p);
    }

    void Start() {
        lastPosition = transform.position;
        // OnEnable runs first and has already made the trail object.
        if (o != null)
            return;
        o = new GameObject("Trail");
        // Left unparented at the origin with identity rotation, so the world-space vertex
        // positions need no conversion.
        o.transform.parent = null;
        o.transform.position = Vector3.zero;
        o.transform.rotation = Quaternion.identity;
        o.transform.localScale = Vector3.one;
        o.AddComponent(typeof(MeshFilter));
        o.AddComponent(typeof(MeshRenderer));
        o.renderer.material = material;
    }

    void OnEnable() {
        lastPosition = transform.position;
        o = new GameObject("Trail");
        o.transform.parent = null;
        o.transform.position = Vector3.zero;
        o.transform.rotation = Quaternion.identity;
        o.transform.localScale = Vector3.one;
        o.AddComponent(typeof(MeshFilter));
        o.AddComponent(typeof(MeshRenderer));
        o.renderer.material = material;
    }
    void OnDisable() {
        Destroy(o);
    }

    void Update() {
        if (!emit && points.Count == 0 && autoDestruct) {
            Destroy(o);
            Destroy(gameObject);
        }

        if (!Camera.main) return;

        bool forceRebuild = false;

        // Measured from where the last point was added, not from last frame's position.
        float distance = (lastPosition - transform.position).magnitude;
        if (emit) {
            if (distance > minVertexDistance) {
                bool newPoint = false;
                // The bend test needs two segments, so the first three points are added on
                // distance alone.
                if (points.Count < 3)
                    newPoint = true;
                else {
                    // Compares the segment before the newest one with the newest segment, which is
                    // still being dragged. A bend past maxAngle degrees freezes the newest point
                    // and starts another.
                    var lastSegmentDirection = (points.Last.Previous.Value.position - points.Last.Previous.Previous.Value.position);
                    var thisSegmentDirection = (points.Last.Value.position - points.Last.Previous.Value.position);
                    if (Vector3.Angle(lastSegmentDirection, thisSegmentDirection) > maxAngle || distance > maxVertexDistance)
                        newPoint = true;
                }

                if (newPoint) {
                    Point p = GetPoint();
                    p.position = transform.position;
                    p.timeCreated = Time.time;
                    if (points.Count > 0 && thrust > 0) {
                        // With thrust, a new point gets velocity pointing back toward the previous
                        // point. When it is only the second point, the first copies that velocity.
                        var thrustDir = (points.Last.Value.position - p.position);
                        var direction = thrustDir.normalized;
                        p.velocity = direction * thrust;
                        if (points.Count == 1)
                            points.Last.Value.velocity = p.velocity;
                    }
                    points.AddLast(p);

                    lastPosition = transform.position;
                }
                else {
                    // No new point: the newest point follows the object and its time is refreshed,
                    // so the head of the trail never ages.
                    Point p = points.Last.Value;
                    p.position = transform.position;
                    p.timeCreated = Time.time;
                    if (points.Count > 1 && thrust > 0) {
                        var thrustDir = (points.Last.Previous.Value.position - p.position);
                        var direction = thrustDir.normalized;
                        p.velocity = direction * thrust;
                    }
                }
            }
            else if (points.Count > 0) {
                Point p = points.Last.Value;
                p.position = transform.position;
                p.timeCreated = Time.time;
                if (points.Count > 1 && thrust > 0) {
                    var thrustDir = (points.Last.Previous.Value.position - p.position);
                    var direction = thrustDir.normalized;
                    p.velocity = direction * thrust;
                }
            }
        }

        var search = points.First;
        while (search != null) {
            // Expiry stops at the first point that is still young; a pending ClearTrail removes
            // all points.
            if (resetNextTime || Time.time - search.Value.timeCreated > lifeTime) {
                PoolPoint(search.Value);
                search = search.Next;
                points.RemoveFirst();
            } else {
                break;
            }
        }

        resetNextTime = false;

        // Marks the point where emission switched off, so a later restart leaves a gap instead of
        // a joining quad.
        if (!emit && lastFrameEmit && points.Count > 0)
            points.Last.Value.lineBreak = true;

        lastFrameEmit = emit;

        // Thrust moves points during each rebuild, so every frame rebuilds.
        if (thrust > 0) {
            forceRebuild = true;
        }
        else if (points.Count > 1) {
            // Sums how far both ends moved on screen in pixels. For example, with
            // movePixelsForRebuild 6, a combined shift of 7 pixels triggers a rebuild even if
            // maxRebuildTime has not yet passed.
            Vector3 c1 = Camera.main.WorldToScreenPoint(points.First.Value.position);
            lastCameraPosition1.z = 0;
            Vector3 c2 = Camera.main.WorldToScreenPoint(points.Last.Value.position);
            lastCameraPosition2.z = 0;

            float c = (lastCameraPosition1 - c1).magnitude;
            c += (lastCameraPosition2 - c2).magnitude;
            if (c > movePixelsForRebuild || Time.time - lastRebuildTime > maxRebuildTime) {
                forceRebuild = true;
                lastCameraPosition1 = c1;
                lastCameraPosition2 = c2;
            }

        } else {
            // With one point or none, a rebuild is flagged, but the mesh is only rewritten when at
            // least two points exist.
            forceRebuild = true;
        }


        if (forceRebuild) {
            lastRebuildTime = Time.time;

            // Raising dampPerSecond to deltaTime keeps damping the same at any frame rate: 0.5
            // over two 0.5-second frames gives √0.5·√0.5 = 0.5.
            var thrustDamp = Mathf.Pow(dampPerSecond, Time.deltaTime);

            if (points.Count > 1) {
                // Two edge vertices per point and two triangles, or six indices, per segment.
                Vector3[] vertices = new Vector3[points.Count * 2];
                Vector2[] uvs = new Vector2[points.Count * 2];
                int[] triangles = new int[(points.Count - 1) * 6];
                Color[] colors = new Color[points.Count * 2];

                int n = 0;
                float uvDistance = 0.0f;
                search = points.First;
                while (search != null) {

                    var p = search.Value;
                    if (thrust > 0) {
                        p.velocity *= thrustDamp;
                        p.position += Time.deltaTime * p.velocity;
                    }
                    // timeLapsed is 0 when a point is created and 1 when it reaches lifeTime.
                    float timeLapsed = (Time.time - p.timeCreated) / lifeTime;
                    Color color = Color.Lerp(Color.white, Color.clear, timeLapsed);
                    if (this.colors != null && this.colors.Length > 0) {
                        // With three colors and timeLapsed 0.75, colorTime is 1.5, min 1, max 2
                        // and lerp 0.5, giving halfway between colors[1] and colors[2]. The checks
                        // below keep both indices inside the array.
                        float colorTime = timeLapsed * (this.colors.Length - 1);
                        float min = Mathf.Floor(colorTime);
                        float max = Mathf.Clamp(Mathf.Ceil(colorTime), 1, this.colors.Length - 1);
                        float lerp = Mathf.InverseLerp(min, max, colorTime);
                        if (min >= this.colors.Length) min = this.colors.Length - 1;
                        if (min < 0) min = 0;
                        if (max >= this.colors.Length) max = this.colors.Length - 1;
                        if (max < 0) max = 0;
                        color = Color.Lerp(this.colors[(int)min], this.colors[(int)max], lerp);
                    }

                    float size = 1.0f;
                    if (this.sizes != null && this.sizes.Length > 0) {
                        float sizeTime = timeLapsed * (this.sizes.Length - 1);
                        float min = Mathf.Floor(sizeTime);
                        float max = Mathf.Clamp(Mathf.Ceil(sizeTime), 1, this.sizes.Length - 1);
                        float lerp = Mathf.InverseLerp(min, max, sizeTime);
                        if (min >= this.sizes.Length) min = this.sizes.Length - 1;
                        if (min < 0) min = 0;
                        if (max >= this.sizes.Length) max = this.sizes.Length - 1;
                        if (max < 0) max = 0;
                        size = Mathf.Lerp(this.sizes[(int)min], this.sizes[(int)max], lerp);
                    }

                    // The first point takes its direction toward the second, which exists because
                    // there are at least two points; the others take the direction from their
                    // predecessor.
                    Vector3 tangent = Vector3.zero;
                    if (n == 0) {
                        tangent = p.position - search.Next.Value.position;
                    } else {
                        tangent = search.Previous.Value.position - p.position;
                    }

                    Vector3 dir = Camera.main.transform.position - p.position;
                    // The cross product with the view direction gives an offset perpendicular to
                    // both, so the ribbon turns to face the camera, extending size/2 to each side.
                    Vector3 normal = Vector3.Cross(tangent, dir).normalized;

                    vertices[n * 2] = p.position + normal * (size * 0.5f);
                    vertices[n * 2 + 1] = p.position + -normal * (size * 0.5f);

                    colors[n * 2] = colors[n * 2 + 1] = color;

                    // U grows with the distance along the trail times uvLengthScale; V is 0 on one
                    // edge and 1 on the other.
                    uvs[n * 2] = new Vector2(uvDistance * uvLengthScale, 0);
                    uvs[n * 2 + 1] = new Vector2(uvDistance * uvLengthScale, 1);

                    // Across a line break, the UV distance does not grow and the segment's six
                    // indices stay 0, which forms empty triangles.
                    if (n > 0 && !search.Previous.Value.lineBreak) {
                        if (higherQualityUVs)
                            uvDistance += (p.position - search.Previous.Value.position).magnitude;
                        else
                            uvDistance += (p.position - search.Previous.Value.position).sqrMagnitude;

                        // Segment n joins vertices 2n-2, 2n-1, 2n and 2n+1 into two triangles. For
                        // n = 1 these are (0,1,2) and (3,2,1).
                        triangles[(n - 1) * 6] = n * 2 - 2;
                        triangles[(n - 1) * 6 + 1] = n * 2 - 1;
                        triangles[(n - 1) * 6 + 2] = n * 2;

                        triangles[(n - 1) * 6 + 3] = n * 2 + 1;
                        triangles[(n - 1) * 6 + 4] = n * 2;
                        triangles[(n - 1) * 6 + 5] = n * 2 - 1;
                    }

                    n++;
                    search = search.Next;
                }

                Mesh m = (o.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
                // Clearing first means the new vertices are not checked against the old triangle
                // indices when their counts differ.
                m.Clear();
                m.vertices = vertices;
                m.colors = colors;
                m.uv = uvs;
                m.triangles = triangles;
            }
        }
    }
}
