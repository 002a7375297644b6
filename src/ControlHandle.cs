/*
 * Draws a sphere gizmo at the object's position and, once SetCurve has supplied points, a red
 * polyline tracing a Catmull-Rom curve through them, with one segment per neighbouring pair of
 * points. SetCurve copies the array and sets a static flag shared by every instance.
 */
using UnityEngine;

public class ControlHandle : MonoBehaviour
{
    public static bool createCurveCalled;

    private Vector3[] _controlPoints;
    private Vector3 endPoint;

    private void Awake()  
    {
    }

    // Use this for initialization
    void Start () 
    {
	
    }
	
    // Update is called once per frame
    void Update () {
	
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position, 0.5f);

        if (_controlPoints != null && _controlPoints.Length > 0)
        {
            Gizmos.color = Color.red;

            float totalIterations = 10f;

            Vector3 gizmosPreviousPoint = _controlPoints[0];
            
            for (int segment = 0; segment < _controlPoints.Length - 1; segment++)
            {
                int i = segment;
                // End neighbours are clamped to the array: with three points, segment 0 uses
                // indices 0,0,1,2 and segment 1 uses 0,1,2,2.
                int i0 = (i - 1 < 0) ? 0 : (i - 1);
                int i1 = (i + 1);
                int i2 = ((i1 + 1) > (_controlPoints.Length - 1)) ? _controlPoints.Length - 1 : (i1 + 1);
                
                // The inclusive bound gives 11 samples per segment, at t = 0, 0.1, ... 1.
                for (int iter = 0; iter <= totalIterations; iter++)
                {
                    endPoint = CatmullRomm.Evaluate(_controlPoints[i0], _controlPoints[i], _controlPoints[i1], _controlPoints[i2], iter/totalIterations);
                    
                    Gizmos.DrawLine(gizmosPreviousPoint, endPoint);
                    gizmosPreviousPoint = endPoint;
                }
                
            }   
        }       
    }

    public void SetCurve(Vector3[] controlPoints)
    {
        createCurveCalled = true;
        // The copy keeps later edits to the caller's array out of the drawing.
        _controlPoints = (Vector3[])controlPoints.Clone();
    }

    public void ChangeColor()
    {
        Gizmos.color = Color.green;
    }

}
