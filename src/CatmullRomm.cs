/*
 * Builds a chain of uniform Catmull-Rom curve pieces through a list of points, one CurveSection
 * per neighbouring pair, with the end points repeated as outer neighbours. The constructor
 * measures each section and keeps running length shares scaled to 0..1. Evaluate(t) uses those
 * shares to pick a section and then maps t linearly inside it. CurveSection holds the four control
 * points, gives positions, per-axis values and a 2D direction, and solves x or y back to t by
 * Newton steps. All of these share the static basis polynomials.
 */
using UnityEngine;

public class CatmullRomm {
    CurveSection[] _sections;
    float _totalLength;
    float[] _sectionEndFractions;
    
    /// <summary>
    /// Needs at least two control points. Example: section lengths 2, 3 and 5 give running sums 2,
    /// 5, 10, which become the fractions 0.2, 0.5 and 1.0.
    /// </summary>
    public CatmullRomm(Vector3[] controlPoints) {
        _totalLength = 0;
        _sections = SplitCurveToSections(controlPoints);
        _sectionEndFractions = new float[_sections.Length];
        for (int i = 0; i < _sections.Length; ++i) {
            _totalLength += _sections[i].CalculateLength();
            _sectionEndFractions[i] = _totalLength;
        }
        for(int i=0; i<_sections.Length; ++i) {
            _sectionEndFractions[i] /= _totalLength;
        }
    }
    
    /// <summary>
    /// Section i runs from point i (P1) to point i+1 (P2), and its outer neighbours are clamped to
    /// the array ends. With four points, section 0 uses points 0,0,1,2 and section 2 uses points
    /// 1,2,3,3.
    /// </summary>
    public static CurveSection[] SplitCurveToSections(Vector3[] controlPoints) {
        CurveSection[] sections = new CurveSection[controlPoints.Length-1];
        for (int i = 0; i < sections.Length; i++) {
            int i0 = i;
            int i1 = i0 > 0 ? i0 - 1 : 0;
            int i2 = i0 + 1;
            int i3 = i2 < controlPoints.Length - 1 ? i2 + 1 : controlPoints.Length - 1;
            sections[i] = new CurveSection();
            sections[i].P0 = controlPoints[i1];
            sections[i].P1 = controlPoints[i0];
            sections[i].P2 = controlPoints[i2];
            sections[i].P3 = controlPoints[i3];
            sections[i].CalculateLength();
        }
        return sections;
    }

    /// <summary>
    /// The weights are the uniform Catmull-Rom basis with the 0.5 factor applied at the end. At t=0
    /// only v1 is nonzero, so the result is P1; at t=1 only v2 is, so it is P2.
    /// </summary>
    public static float Evaluate(float P0, float P1, float P2, float P3, float t) {
        float v0 = ((2 - t) * t - 1) * t;
        float v1 = (3 * t - 5) * t * t + 2;
        float v2 = ((4 - 3 * t) * t + 1) * t;
        float v3 = (t - 1) * t * t;
        return 0.5f * (P0 * v0 + P1 * v1 + P2 * v2 + P3 * v3);
    }
    
    /// <summary>
    /// The weights are the t-derivatives of the basis in Evaluate, with the 0.5 already folded in.
    /// </summary>
    public static float EvaluateSlope(float P0, float P1, float P2, float P3, float t) {
        float t2 = t * t;
        float v0 = -1.5f*t2 + 2f*t - 0.5f;
        float v1 = 4.5f*t2 - 5f*t;
        float v2 = -4.5f*t2 + 4f*t + 0.5f;
        float v3 = 1.5f*t2 - 1f*t;
        return P0*v0 + P1*v1 + P2*v2 + P3*v3;
    }

    public static Vector3 Evaluate(Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3, float t) {
        float v0 = ((2 - t) * t - 1) * t;
        float v1 = (3 * t - 5) * t * t + 2;
        float v2 = ((4 - 3 * t) * t + 1) * t;
        float v3 = (t - 1) * t * t;
        return 0.5f * (P0 * v0 + P1 * v1 + P2 * v2 + P3 * v3);
    }

    /// <summary>
    /// The search never goes past the last section, so t of 1 or more always lands there. Example
    /// with fractions 0.2, 0.5, 1.0: t=0.35 picks section 1 and gives local t (0.35-0.2)/0.3 = 0.5.
    /// </summary>
    public Vector3 Evaluate(float t) {
        int secI = 0;
        for (; secI < _sectionEndFractions.Length-1; ++secI) {
            if(t < _sectionEndFractions[secI])
                break;
        }
        float sectionStart = 0;
        if (secI > 0) {
            sectionStart = _sectionEndFractions[secI - 1];
        }
        float t2 = (t-sectionStart) / (_sectionEndFractions[secI] - sectionStart);
        return _sections[secI].Evaluate(t2);
    }

    public class CurveSection {

        const int MAX_ITERATIONS = 10;
        const float ERROR_THRESHOLD = 0.0001f;

        public Vector3 P0;
        public Vector3 P1;
        public Vector3 P2;
        public Vector3 P3;

        public float Length;

        public CurveSection() {
            P0 = Vector3.zero;
            P1 = Vector3.zero;
            P2 = Vector3.zero;
            P3 = Vector3.zero;
            Length = 0f;
        }

        public override string ToString() {
            return "P0: " + P0 + ", P1: " + P1 + ", P2: " + P2 + ", P3: " + P3;
        }

        public Vector3 Evaluate(float t) {
            return CatmullRomm.Evaluate(P0, P1, P2, P3, t);
        }

        public float EvaluateX(float t) {
            return CatmullRomm.Evaluate(P0.x, P1.x, P2.x, P3.x, t);
        }

        public float EvaluateY(float t) {
            return CatmullRomm.Evaluate(P0.y, P1.y, P2.y, P3.y, t);
        }

        /// <summary>
        /// Only x and y are set, so z stays 0. A zero derivative gives a zero vector after
        /// normalizing.
        /// </summary>
        public Vector3 EvaluateSlope(float t) {
            Vector3 retVal = Vector3.zero;
            retVal.x = CatmullRomm.EvaluateSlope(P0.x, P1.x, P2.x, P3.x, t);
            retVal.y = CatmullRomm.EvaluateSlope(P0.y, P1.y, P2.y, P3.y, t);
            return retVal.normalized;
        }

        /// <summary>
        /// Approximates the length by straight chords, ten by default, and also stores the sum in
        /// Length. If startT equals endT there are no steps and the length is 0.
        /// </summary>
        public float CalculateLength(float startT = 0.0f, float endT = 1.0f, float diffT = 0.1f) {
            float sum = 0f;
            Vector3 lastPoint = Evaluate(startT);
            int steps = Mathf.CeilToInt(Mathf.Abs(endT - startT) / diffT);
            for (int i = 1; i <= steps; ++i) {
                Vector3 point = Evaluate(startT + (endT - startT) * i / steps);
                sum += (point - lastPoint).magnitude;
                lastPoint = point;
            }
            Length = sum;
            return Length;
        }

        /// <summary>
        /// Newton's method starts at the middle of the section and stops once a step is under
        /// ERROR_THRESHOLD or after MAX_ITERATIONS passes. The result is not clamped to 0..1.
        /// </summary>
        public float GetTForX(float x) {
            float t = 0.5f;
            float delta = 0;
            int i = MAX_ITERATIONS;
            while (i-- > 0) {
                delta = (EvaluateX(t) - x) / CatmullRomm.EvaluateSlope(P0.x, P1.x, P2.x, P3.x, t);
                if (Mathf.Abs(delta) < ERROR_THRESHOLD) {
                    break;
                }
                t -= delta;
            }
            // If it converges on the first pass, i has been counted down to 9, so 1 is reported.
            DevSupportMain.RegiterIterationsForOneCall(MAX_ITERATIONS - i);
            return t;
        }

        /// <summary>
        /// Works like GetTForX on the y values, but does not report its iteration count.
        /// </summary>
        public float GetTForY(float y) {
            float t = 0.5f;
            float delta = 0;
            int i = MAX_ITERATIONS;
            while (i-- > 0) {
                delta = (EvaluateY(t) - y) / CatmullRomm.EvaluateSlope(P0.y, P1.y, P2.y, P3.y, t);
                if (Mathf.Abs(delta) < ERROR_THRESHOLD) {
                    break;
                }
                t -= delta;
            }
            return t;
        }

        /// <summary>
        /// Samples are evenly spaced and include both ends, so the first point is P1 and the last
        /// is P2. numPoints must be at least 2.
        /// </summary>
        public Vector3[] Render(int numPoints) {
            Vector3[] points = new Vector3[numPoints];
            float deltaT = 1f / (numPoints-1);
            for (int i = 0; i < numPoints; i++) {
                points[i] = CatmullRomm.Evaluate(P0, P1, P2, P3, i * deltaT);
            }
            return points;
        }

        public void ResetBaseToZero() {
            // Vector3 is a struct, so basePoint keeps the old P1 while P1 itself is being shifted.
            Vector3 basePoint = P1;
            P3 -= basePoint;
            P2 -= basePoint;
            P1 -= basePoint;
            P0 -= basePoint;
        }

        /// <summary>
        /// The shape is kept, and the section is moved so that P1 ends up at pos.
        /// </summary>
        public void ResetBaseToPosition(Vector3 pos) {
            ResetBaseToZero();
            P0 += pos;
            P1 += pos;
            P2 += pos;
            P3 += pos;
        }

        public void Offset(Vector3 pos) {
            P0 += pos;
            P1 += pos;
            P2 += pos;
            P3 += pos;
        }

        public void Debug_Draw() {
            Debug_Draw(Vector3.zero);
        }

        /// <summary>
        /// Draws ten segments from P1 through t = 0.1 to 1.0, using MAX_ITERATIONS as the segment
        /// count.
        /// </summary>
        public void Debug_Draw(Vector3 offset) {
            Vector3 lastPoint = P1 + offset;
            for (int i = 1; i <= MAX_ITERATIONS; ++i) {
                Vector3 point = Evaluate(i * 0.1f) + offset;
                Gizmos.DrawLine(lastPoint, point);
                lastPoint = point;
            }
        }
    }
}
