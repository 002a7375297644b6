/*
 * Serializable scale for one aspect ratio, plus an offset applied per its flag.
 */
using System;
using UnityEngine;


[Serializable]
public struct SpriteRendereAspectRatioInfo{
		public float _AspectRatio;
		public Vector3 _Scale;
		public bool _UseOffset;
		public Vector3 _Offset;
}
