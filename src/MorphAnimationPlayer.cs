/*
 * Plays one morph animation at a time onto a MorphAnimator. Each Update zeroes every channel, maps
 * elapsed time into the selected clip's start to end range by its playing mode, and writes each
 * curve's value into the matching channel. Play picks a clip and rewinds time to zero.
 */
using UnityEngine;

public class MorphAnimationPlayer : MonoBehaviour
{
	public MorphDatabase morphDatabase;
	public MorphAnimator morphAnimator;
	
	public Animation[] Animations;

	float time = 0.0f;
	int currentAnimation = -1;
	
	private void ModifyMorphAnimator(MorphDatabase.MorphFile morphAnimation, float time, float weight)
	{
		// Only channels present in both the file and the animator are touched, and empty curves
		// are skipped; values are added, so the reset in Update must run first.
		var count = Mathf.Min(morphAnimation.channelAnimations.Count, morphAnimator.channels.Length);

		for (int i = 0 ; i < count ; ++i)
		{
			if (morphAnimation.channelAnimations[i] != null && morphAnimation.channelAnimations[i].Times != null && morphAnimation.channelAnimations[i].Times.Length != 0)
				morphAnimator.channels[i] += morphAnimation.channelAnimations[i].GetFloat(time) * weight;
		}

	}
	
	public void Play(int index)
	{
		// An index at or past Animations.Length is ignored, and the current clip keeps playing.
		if (index < Animations.Length)
		{
			this.currentAnimation = index;
			this.time = 0f;
		}
	}
	
	public void ResetMorphAnimator()
	{
		for (int i = 0 ; i < morphAnimator.channels.Length ; ++i)
			morphAnimator.channels[i] = 0f;
	}
	
	void Update()
	{
		if (morphAnimator != null)
		{
			this.ResetMorphAnimator();
		
			if (currentAnimation >= 0)
			{
				var animation = Animations[currentAnimation];
				// For example, with start 2, end 5 and time 7, Loop gives 2+1=3, Clamp gives 2+3=5
				// and PingPong gives 2+1=3.
				var delta = animation.end - animation.start;
				float t = 0f;
				switch (animation.playingMode)
				{
					case PlayingMode.Loop:
						t = Mathf.Repeat(time, delta);
						break;
						
					case PlayingMode.Clamp:
						t = Mathf.Clamp(time, 0f, delta);
						break;
						
					case PlayingMode.PingPong:
						t = Mathf.PingPong(time, delta);
						break;
				}
				t = t + animation.start;
				this.ModifyMorphAnimator(morphDatabase.morphFiles[animation.index], t, 1f); 
				// Time advances after sampling, so the first frame after Play shows the clip's
				// start.
				time += Time.deltaTime;
			}
		}
	}
	
	[System.Serializable]
	public class Animation
	{
		public float start;
		public float end;
		public PlayingMode playingMode;
		public int index;
	}
	
	public enum PlayingMode
	{
		Loop,
		Clamp,
		PingPong
	}
}
