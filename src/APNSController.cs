/*
 * Declares an empty Unity component with no fields, methods or behavior of its own.
 */
using UnityEngine;
using PelviVex.Core.Chakravyuh;


public class APNSController : MonoBehaviour
{

}
