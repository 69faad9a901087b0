/*
 * Turns elapsed time into an observable stream of eased values, then drives transform positions
 * and graphic alpha from that stream. Tween emits one value per Update and Ease shapes it. The
 * MoveTo, Show and Hide operators apply each value and use Finally to set an end state on
 * completion, error or disposal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

// ease と value を扱うユーリティ系Extension としてまとめる.
// 以下の分類の予定.
//  - ease ベースの tween 作成
//  - ease | to Vector3 : transform 
//  - ease | to Vector3 | alpha => Graphic
//
public static class Transition
{
	public enum EaseType
	{
		LINEAR,
		COS,
		HALF_COS,
		HALF_SIN,
		ACCELERATE,
		DECELERATION,
		SIN,
		TRIANGLE,
		QUAKE,
		JUMP
	}

	/// <summary>
	/// Starts from time/duration. LINEAR, COS, ACCELERATE and DECELERATION fall through and return
	/// that ratio unchanged.
	/// </summary>
	public static float Ease(float time, float duration, EaseType type, int param = 8)
	{
		var ret = time / duration;
		switch( type )
		{
			// Runs from 0 at the start to 1 at the end, e.g. ratio 0.5 gives 0.5.
			case EaseType.HALF_COS:		ret = -(Mathf.Cos(Mathf.PI * ret) - 1) / 2; break;
			case EaseType.HALF_SIN:		ret = Mathf.Sin(Mathf.PI * ret / 2); break;
			// One full wave: 0 at the start, 1 at ratio 0.25, -1 at 0.75, and 0 again at the end.
			case EaseType.SIN:			ret = Mathf.Sin(2 * Mathf.PI * ret); break;
			// Runs from -1 up to 1 at ratio 0.5, then back down to -1.
			case EaseType.TRIANGLE:		ret = 4 * (ret>0.5f ? 1-ret : ret) - 1; break;
			// Produces param half-waves whose amplitude decays from 10 to 0. The default of 8
			// gives four full waves.
			case EaseType.QUAKE:		ret = Mathf.Sin(param*Mathf.PI*ret)*10*(1-ret); break;
			// Arcs from 0 up to 1 at ratio 0.5 and back to 0.
			case EaseType.JUMP:			ret = Mathf.Sin(Mathf.PI*ret); break;
		}
		return ret;
	}

	public static System.IObservable<float> Tween(this MonoBehaviour component, float duration, Transition.EaseType easeType = EaseType.LINEAR,  int param = 0 )
	{
		// A zero or negative duration emits a single 1 and completes.
		if( duration <= 0 ) return Observable.Empty<float>().StartWith(() => 1f).Take(1);
		// The start time is read at subscription, and each Update emits the elapsed time. The
		// stream completes once elapsed exceeds duration, so the last value is usually below 1.
		// Here param defaults to 0, which keeps QUAKE at 0.
		return Observable.Empty<float>().StartWith(() => Time.time)
			.SelectMany(
				start => component.UpdateAsObservable()
									.Select( _ => Time.time-start )
			)
			.TakeWhile( _ => component.isActiveAndEnabled )
			.TakeWhile( time => time <= duration )
			.Select( time => Ease(time,duration,easeType,param) );
	}

	public class Control
	{
		public Vector3  position = Vector3.zero;
		public int      z = 0;
		public float    rotation = 0;
		public float    alpha = 1;
		
		public Control() {}
		public Control(Control control) 
		{
			position = control.position;
			z = control.z;
			rotation = control.rotation;
			alpha = control.alpha;
		}

		public override string ToString() 
		{
			// z here is the int field, not position.z.
			return string.Format("::Control = {{ x:{0}, y:{1}, z:{2}, r:{3}, a:{4} }}", position.x, position.y, z, rotation, alpha );
		}

		public Control Clone()
		{
			return new Control( this );
		}
	}

	public static Vector3 ApplyToRotation( Control original, Control to, float ease = 1f )
	{
		// Example: original 30, to 90 and ease 0.5 give a z rotation of 75.
		var rotz = original.rotation + to.rotation * ease;
		return new Vector3(0,0,rotz);
	}

	// Observable<float> | => MOVE
	public static System.IObservable<float> MoveTo(this System.IObservable<float> observable, Transform target, Vector3 vector, bool backto, bool random )
	{
		// from is captured when MoveTo is called, not at subscription.
		var from = target.localPosition;
		var delta = vector;
		return observable.Select( (ease,index)=>
			{
				if( index == 0 & random )
				{
					// With random set, the first value of each subscription picks each axis of
					// delta between 0 and the matching component of vector.
					delta.x = UnityEngine.Random.Range(0,vector.x);
					delta.y = UnityEngine.Random.Range(0,vector.y);
				}
				target.localPosition = from + delta * ease;
				return ease;
			}
		).Finally( () => {
				if( backto ) target.localPosition = from;
				else target.localPosition = from + delta;
			}
		);
	}

	// Observable<float> | => MOVE INTERVAL
	public static System.IObservable<float> MoveTo(this System.IObservable<float> observable, Transform target, Vector3[] deltas, bool backto )
	{
		// Needs at least one delta, because an empty array makes total -1.
		var from = target.localPosition;
		return observable.Select( ( ease ) =>
			{				
				// Maps the overall ease onto one segment, e.g. 4 deltas and ease 0.6 give total 2
				// and local 0.4. The position becomes from+d0+d1+d2*0.4; ease 1 ends the last segment.
				int total = Mathf.Min(Mathf.FloorToInt(ease * (float)deltas.Length), deltas.Length - 1);
				var pos = from;
				for( var i=0; i < total; ++i )
				{
					pos += deltas[i];
				}
				// The value passed downstream is this segment-local ease, not the overall one.
				ease = ease * (float)deltas.Length - (float)total;

				target.localPosition = pos + deltas[total]*ease;
				return ease;
			}
		).Finally( () => {
				if( backto ) {
					target.localPosition = from;
				} else {
					var pos = from;
					foreach( var v in deltas )
					{
						pos += v;
					}
					target.localPosition = pos;
				}
			}
		);
	}


	// Observable<float> | => show
	public static System.IObservable<float> Show(this System.IObservable<float> observable, Graphic[] images)
	{
		foreach( var image in images )
		{
			if( image.enabled )
			{
				// Alpha is zeroed as soon as Show is called, before any subscription. Disabled
				// graphics are left alone throughout.
				image.color = new Color( image.color.r, image.color.g, image.color.b, 0 );
			}
		}
		return observable.Select( ease =>
			{
				foreach( var image in images )
				{
					if( image.enabled )
					{
						image.color = new Color( image.color.r, image.color.g, image.color.b, ease );
					}
				}
				return ease;
			}
		).Finally( () => {
			foreach( var image in images )
			{
				if( image.enabled )
				{
					image.color = new Color( image.color.r, image.color.g, image.color.b, 1 );
				}
			}
		});
	}

	// Observable<float> | => hide
	public static System.IObservable<float> Hide(this System.IObservable<float> observable, Graphic[] images)
	{
		return observable.Select( ease =>
			{
				foreach( var image in images )
				{
					if( image.enabled )
					{
						image.color = new Color( image.color.r, image.color.g, image.color.b, 1-ease );
					}
				}
				return ease;
			}
		).Finally( () => {
			foreach( var image in images )
			{
				if( image.enabled )
				{
					// Hidden graphics end up disabled, so a later Show skips them until they are
					// enabled again.
					image.enabled = false;
					image.color = new Color( image.color.r, image.color.g, image.color.b, 0 );
				}
			}
		});
	}

	public static System.IObservable<float> Show(this System.IObservable<float> observable, Graphic image) { return Show(observable, new Graphic[]{image} ); }
	public static System.IObservable<float> Hide(this System.IObservable<float> observable, Graphic image) { return Hide(observable, new Graphic[]{image} ); }


}
