/*
 * Fades every CanvasRenderer under the object, gathered once in Awake, by setting each one's alpha
 * to the transition value. OnBegin and OnEnd use the curve at 0 and 1, so the first and last
 * frames match the curve's ends.
 */
using UnityEngine;

using UnityEngine.UI;
using PelviVex.Core.UI;

namespace PelviVex.Stock.UI {
	[RequireComponent(typeof(CanvasRenderer))]
	public class TransitionFadeIn : UITransition {

		private CanvasRenderer[] 	_Renderer;

		private void Awake() {
			_Renderer = GetComponentsInChildren<CanvasRenderer>();
		}

		private void SetAlphaForRenderers( float a ) {
			for(int i=0;i<_Renderer.Length;i++ ) {
				// Only alpha is replaced; each renderer keeps its own RGB.
				Color c = _Renderer[i].GetColor();
					c.a = a;
				_Renderer[i].SetColor( c );
			}
		}

		public override void OnBegin () {
			SetAlphaForRenderers( GetCurveAtNormalizedTime( 0.0f ) );
		}

		public override void OnUpdate ( float val ) {
			SetAlphaForRenderers( val );
		}

		public override void OnEnd () {
			SetAlphaForRenderers( GetCurveAtNormalizedTime( 1.0f ) );
		}
	}
}
