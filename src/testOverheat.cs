using DG.Tweening;
using UnityEngine;

	// Token: 0x02000B73 RID: 2931
	public class testOverheat : MonoBehaviour
	{

		// Token: 0x040035F5 RID: 13813
		public bool blink;

		// Token: 0x040035F6 RID: 13814
		protected bool lastBool;

		// Token: 0x040035F7 RID: 13815
		public float TimeBetween;

		// Token: 0x040035F8 RID: 13816
		public float TransitionTime = 1f;

		// Token: 0x040035F9 RID: 13817
		public Color offColor;

		// Token: 0x040035FA RID: 13818
		public Color onColor;

		// Token: 0x040035FB RID: 13819
		public Color greenColor;

		// Token: 0x040035FC RID: 13820
		protected Color lerpColor;

		// Token: 0x040035FD RID: 13821
		protected float _TransitionTime;

		// Token: 0x040035FE RID: 13822
		public Light[] lights;

		// Token: 0x040035FF RID: 13823
		public float minTimer = 0.1f;

		// Token: 0x04003600 RID: 13824
		protected bool goneGreen = true;

		// Token: 0x06003E16 RID: 15894 RVA: 0x00155260 File Offset: 0x00153460
		private void Start()
		{
			this.lerpColor = this.greenColor;
			this._TransitionTime = this.TransitionTime;
		}

		// Token: 0x06003E17 RID: 15895 RVA: 0x0015527C File Offset: 0x0015347C
		private void Update()
		{
			if (this.blink)
			{
				// Cleared so each set starts one flash cycle.
				this.blink = false;
				this.Tween(1, this.TransitionTime);
			}
			for (int i = 0; i < this.lights.Length; i++)
			{
				this.lights[i].color = this.lerpColor;
			}
			Shader.SetGlobalColor("_BossCogColor", this.lerpColor);
		}

		// Token: 0x06003E18 RID: 15896 RVA: 0x001552D8 File Offset: 0x001534D8
		private void Tween(int i, float forceTime = -1f)
		{
			float time = forceTime;
			// -1 means use the current interval.
			if (forceTime == -1f)
			{
				time = this.TransitionTime;
			}
			if (this.goneGreen && (i == 0 || i == 1))
			{
				this.goneGreen = false;
				vp_Timer.In(4f, delegate
				{
					DOTween.To(() => this.TransitionTime, delegate(float x)
					{
						this.TransitionTime = x;
					}, 0.1f, 2f).OnComplete(delegate
					{
						// Snapping to exactly minTimer is what lets the equality checks below end
						// the flashing; the tween to 0.1 alone may not land on that value.
						this.TransitionTime = this.minTimer;
					});
				}, null);
			}
			if (i == 0)
			{
				// Once the speed-up has finished, flashing stops and the colour fades to green
				// over 0.5 seconds.
				if (this.TransitionTime == this.minTimer)
				{
					this.Tween(2, 0.5f);
					return;
				}
				// A zero-length tween sets the colour at once; the next flip follows after time,
				// fixed when this call began.
				DOTween.To(() => this.lerpColor, delegate(Color x)
				{
					this.lerpColor = x;
				}, this.onColor, 0f).OnComplete(delegate
				{
					vp_Timer.In(time, delegate
					{
						this.Tween(1, -1f);
					}, null);
				});
				return;
			}
			else if (i == 1)
			{
				if (this.TransitionTime == this.minTimer)
				{
					this.Tween(2, 0.5f);
					return;
				}
				DOTween.To(() => this.lerpColor, delegate(Color x)
				{
					this.lerpColor = x;
				}, this.offColor, 0f).OnComplete(delegate
				{
					vp_Timer.In(time, delegate
					{
						this.Tween(0, -1f);
					}, null);
				});
				return;
			}
			else if (i == 2)
			{
				DOTween.To(() => this.lerpColor, delegate(Color x)
				{
					this.lerpColor = x;
				}, this.greenColor, time);
				this.goneGreen = true;
				// Restores the starting interval and, with goneGreen, lets the next blink
				// slow-start and speed up again.
				this.TransitionTime = this._TransitionTime;
				return;
			}
		}
	}
