/*
 * Chains Catmull-Rom curve sections end to end along x into one wave and answers position, height,
 * slope and normal queries by x. AddCurve moves each new curve so it starts at the current tail,
 * and TrimHead drops the oldest section, with _waveLength kept as the sum of section lengths.
 * Queries find the section by a binary search over x spans, which needs sections in increasing x.
 * GetWavelet and EvaluateWavelet together sample the span between two x values by length.
 */
using UnityEngine;
using System.Collections.Generic;

public class CatmullRommWave {
	
	Vector3 _headPoint;
	Vector3 _tailPoint;
	float _waveLength;
	List<CatmullRomm.CurveSection> _sections = new List<CatmullRomm.CurveSection>();

	public CatmullRommWave (float unitDist) {
		_tailPoint = Vector3.zero;
		_headPoint = Vector3.zero;
		_waveLength = 0f;
	}

	public Vector3 GetEndPoint () {
		return _tailPoint;
	}

	public Vector3 GetHeadPoint () {
		return _headPoint;
	}
	
	public void AddCurve (Vector3 [] controlPoints) {
		// Rebases the caller's array in place so the first point is the origin, e.g. (5,1),(6,2)
		// become (0,0),(1,1), before each section is offset by the old tail.
		Vector3 startPos = controlPoints [0];
		for (int i = 0; i < controlPoints.Length; ++ i) {
			controlPoints [i] -= startPos;
		}

		CatmullRomm.CurveSection [] sections = CatmullRomm.SplitCurveToSections (controlPoints);
		for (int i = 0; i < sections.Length; ++ i) {
			sections [i].Offset (_tailPoint);
			_sections.Add (sections [i]);
			_waveLength += sections [i].Length;
		}

		_tailPoint = _sections [_sections.Count - 1].P2;
		// The head is the end of the first section, not its start.
		_headPoint = _sections [0].P2;
	}

	public void TrimHead () {
		_waveLength -= _sections [0].Length;
		_sections.RemoveAt (0);
		_headPoint = _sections [0].P2;
	}

	public bool IsInXRange (float x) {
		// Inclusive range from the first section's start x to the tail x.
		if (x > _tailPoint.x || x < _sections [0].P1.x) {
			return false;
		}

		return true;
	}

	public bool GetPosAndNormal (Vector3 inPos, out Vector3 outPos, out Vector3 normal) {
		outPos = Vector3.zero;
		normal = Vector3.zero;

		// A negative index means x is outside the wave, so both outputs stay zero.
		int ind = FindSection (inPos.x, 0, _sections.Count);
		if (ind < 0) {
			return false;
		}

		CatmullRomm.CurveSection section = _sections [ind];
		float t = section.GetTForX (inPos.x);
		outPos = section.Evaluate (t);
		Vector3 tan = section.EvaluateSlope (t);
		// Rotates the tangent a quarter turn counterclockwise in the xy plane; the tangent is unit
		// length, so the normal is too.
		normal.x = -tan.y;
		normal.y = tan.x;
		normal.z = 0;

		return true;
	}

	public float GetYForX (float x) {
		int ind = FindSection (x, 0, _sections.Count);
		if (ind < 0) {
			// Outside the wave this returns 0, the same as a real height of zero.
			return 0f;
		}

		CatmullRomm.CurveSection section = _sections [ind];
		float t = section.GetTForX (x);
		return section.EvaluateY (t);
	}
	
	public float GetTForX (float x) {
		int ind = FindSection (x, 0, _sections.Count);
		if (ind < 0) {
			return 0f;
		}

		CatmullRomm.CurveSection section = _sections [ind];
		return section.GetTForX (x);
	}

	public Vector3 GetPositionForX (float x) {
		int ind = FindSection (x, 0, _sections.Count);
		if (ind < 0) {
			return Vector3.zero;
		}

		CatmullRomm.CurveSection section = _sections [ind];
		float t = section.GetTForX (x);
		return section.Evaluate (t);
	}

	public Vector3 GetSlopeForX (float x) {
		int ind = FindSection (x, 0, _sections.Count);
		if (ind < 0) {
			return Vector3.right;
		}

		CatmullRomm.CurveSection section = _sections [ind];
		float t = section.GetTForX (x);
		return section.EvaluateSlope (t);
	}

	public Vector3 GetNormalForX (float x) {
		int ind = FindSection (x, 0, _sections.Count);
		if (ind < 0) {
			return Vector3.up;
		}
		
		CatmullRomm.CurveSection section = _sections [ind];

		float t = section.GetTForX (x);
		Vector3 tan = section.EvaluateSlope (t);
		Vector3 normal;
		normal.x = -tan.y;
		normal.y = tan.x;
		normal.z = 0;

		return normal;
	}

	/// <summary>
	/// Searches the index range from startInd up to but not including lastInd. With four sections
	/// and x below section 2's start, it searches sections 0 and 1 next.
	/// </summary>
	int FindSection (float x, int startInd, int lastInd) {
		if (x > _sections [lastInd - 1].P2.x) {
			return -1;
		}

		if (x < _sections [startInd].P1.x) {
			return -1;
		}

		if (startInd == lastInd) {
			return -1;
		}

		int mid = startInd + (lastInd - startInd) / 2;

		if (x < _sections [mid].P1.x) {
			return FindSection (x, startInd, mid);
		} else if (x > _sections [mid].P2.x) {
			return FindSection (x, mid, lastInd);
		}

		return mid;
	}

	/// <summary>
	/// Finds the section holding x0. If x1 is in the same section, only the piece between the two t
	/// values is measured. Otherwise it measures the start piece to t=1, adds the full lengths of
	/// the sections in between, and then the end piece from t=0.
	/// </summary>
	public Wavelet GetWavelet (float x0, float x1) {
		Wavelet w = new Wavelet ();

		int ind = -1;
		while (++ind < _sections.Count) {
			if (x0 > _sections [ind].P2.x) {
				continue;
			}

			w.startT = _sections [ind].GetTForX (x0);
			w.startSec = ind;
			if (x1 <= _sections [ind].P2.x) {
				w.endT = _sections [ind].GetTForX (x1);
				w.endSec = ind;
				w.startLength = _sections [ind].CalculateLength (w.startT, w.endT, 0.1f);
				w.endLength = w.startLength;
				w.totalLength += w.startLength;
				return w;
			}
			w.startLength = _sections [ind].CalculateLength (w.startT, 1f, 0.1f);
			w.totalLength += w.startLength;
			break;
		}

		while (++ind < _sections.Count) {
			if (x1 > _sections [ind].P2.x) {
				w.totalLength += _sections [ind].Length;
				continue;
			}

			w.endT = _sections [ind].GetTForX (x1);
			w.endSec = ind;
			w.endLength = _sections [ind].CalculateLength (0f, w.endT, 0.1f);
			w.totalLength += w.endLength;
			break;
		}

		w.curLength = 0f;
		return w;
	}

	public Vector3 EvaluateWavelet (ref Wavelet w, float t) {
		// Maps t to a target length and advances sections until the running length reaches it. For
		// example, with pieces of 2, 4 and 2 (total 8) and t=0.5, the target is 4, so it stops in
		// the middle section with fromT 0.25 and toT 0.75, giving section t 0.5.
		float targetLen = w.totalLength * t;
		float accLen = w.startLength;
		int targetSec = w.startSec;

		float fromT = 0f;
		float toT = accLen / w.totalLength;
		while (targetSec < w.endSec) {
			if (targetLen <= accLen) {
				break;
			}

			fromT = toT;
			if (++ targetSec == w.endSec) {
				accLen += w.endLength;
			} else {
				accLen += _sections [targetSec].Length;
			}
			toT = accLen / w.totalLength;
		}

		// Within a section the position is linear in the curve parameter, not in exact length.
		float sectionT = (t - fromT) / (toT - fromT);
		float fromSecT = targetSec == w.startSec ? w.startT : 0f;
		float toSecT = targetSec == w.endSec ? w.endT : 1f;
		return _sections [targetSec].Evaluate (Mathf.Lerp (fromSecT, toSecT, sectionT));
	}

	public void Debug_DrawWave () {
		Debug_DrawWave (Vector3.zero);
	}
	
	public void Debug_DrawWave (Vector3 offset) {
		for (int i = 0; i < _sections.Count; ++ i) {
			_sections [i].Debug_Draw (offset);
		}
	}

	/// <summary>
	/// Holds the span's end sections, their t values, the lengths of the partial end pieces and the
	/// total length.
	/// </summary>
	public struct Wavelet {
		public int startSec;
		public int endSec;
		public float startT;
		public float endT;
		public float startLength;
		public float endLength;
		public float totalLength;
		public int curSec;
		public float curT;
		public float curLength;
	}
}
