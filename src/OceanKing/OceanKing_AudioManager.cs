// all BGM, SE, VO is here.

using UnityEngine;

namespace OceanKing
{
	/// <summary>
	/// Singleton holding the effect and music clip tables with a fixed pool of AudioSources;
	/// effects share the pool, music has its own source, and a wave sound is scheduled at random
	/// intervals.
	/// </summary>
	public class OceanKing_AudioManager : MonoBehaviour 
	{
		public enum Sound
		{
			/// <summary>
			/// Each member's ordinal is its index into m_Sound_Clips, so inserting or reordering
			/// members shifts every later clip; the Inspector array must follow this order.
			/// </summary>
			_02_betswitch = 0,
			_02_maxbet,
			_03_shoot,
			_13_bgswitch,
			_14_wind_title,
			_15_wind_main,
			_17_bomba_title,
			_18_bomba_main,
			_19_bomba_main,
			_21_flash_title,
			_22_flashline_main,
			_22_flashline_main2,
			_22_flashline_main3,
			_23_flashcirc_main,
			_24_flashend_main,
			_25_bonus_result1,
			_25_bonus_result2,
			_25_bonus_result3,
			_25_bonus_result4,
			_26_whale_sound,
			_26_whale_sound2,
			_26_whale_sound3,
            _28_whale_count_a,	
            _28_whale_count_b,	
            _28_whale_count_c,	
            _28_whale_count_d,
            _28_whale_count_e,
            _28_whale_count_f,
		    _29_whale_count1_a,	
			_30_whale_countend,	
			_32_wave,	
			_34_coinjump_a,	
			_34_coinjump_b,	
			_34_coinjump_c,	
            _37_catch_whale,
            _38_catch_whale2,
			_42_dragon_blow,	
            _50_shell_info_j,

			_CannonShoot,
			_drill_addgun,
			_drill_bomb,
			_drill_bound,
			_drill_fly,
			_drill_hit,
			_drill_hit_2,
			_drill_ready,
			_drill_shoot,
			_drill_title,
			_drill_uncon,
			_gunswitch_on,
			_lacer_shoot,
			_scoreadd,
			//new for Ocean
			_29_whale_count1_b,
			_29_whale_count1_c,
			_29_whale_count1_d,
			_29_whale_count1_f,
			_coinin,
			_15_point,	
            _41_catch_bigfish,

			_15_point_other,
			_enemy_count_a_other,
			_enemy_count_b_other,
			_enemy_count_c_other,
			_enemy_count1_a_other,
			_enemy_count1_b_other,
			_enemy_count1_c_other,	
		    _29_whale_count1_f_other,	
			_30_whale_countend_other,	
			_34_coinjump_a_other,	
			_34_coinjump_b_other,	
			_34_coinjump_c_other,	
			_scoreadd_other,
			_fish_voice_01_1_ch,
			_fish_voice_02_1_ch,
			_fish_voice_03_1_ch,
			_fish_voice_04_1_ch,
			_fish_voice_05_1_ch,
			_fish_voice_06_1_ch,
			_fish_voice_07_1_ch,
			_fish_voice_08_1_ch,
			_fish_voice_09_1_ch,
			_fish_voice_10_1_ch,
			_fish_voice_11_1_ch,
			_fish_voice_01_1_en,
			_fish_voice_02_1_en,
			_fish_voice_03_1_en,
			_fish_voice_04_1_en,
			_fish_voice_05_1_en,
			_fish_voice_06_1_en,
			_fish_voice_07_1_en,
			_fish_voice_08_1_en,
			_fish_voice_09_1_en,
			_fish_voice_10_1_en,
			_fish_voice_11_1_en,
			_fish_voice_01_2_ch,
			_fish_voice_02_2_ch,
			_fish_voice_03_2_ch,
			_fish_voice_04_2_ch,
			_fish_voice_05_2_ch,
			_fish_voice_06_2_ch,
			_fish_voice_07_2_ch,
			_fish_voice_08_2_ch,
			_fish_voice_09_2_ch,
			_fish_voice_10_2_ch,
			_fish_voice_11_2_ch,
			_fish_voice_01_2_en,
			_fish_voice_02_2_en,
			_fish_voice_03_2_en,
			_fish_voice_04_2_en,
			_fish_voice_05_2_en,
			_fish_voice_06_2_en,
			_fish_voice_07_2_en,
			_fish_voice_08_2_en,
			_fish_voice_09_2_en,
			_fish_voice_10_2_en,
			_fish_voice_11_2_en,
			_coin_bomb,
			_jackpot_bgm01,
			_jackpot_bgm02,
			_02_jackpot_on,
			_03_jackpot_off,
			_04_jackpot_start,


            /// <summary>
            /// Last member; Play and FindPlaying ignore any id whose ordinal is not below
            /// m_Sound_Clips.Length.
            /// </summary>
            _NULL,//endding
		};



		public enum BGM
		{
			/// <summary>
			/// Ordinals index m_BGM_Clips in the same way.
			/// </summary>
			_09_bg1,
			_09_bg2,
			_09_bg3,
			_09_bg4,
			_09_bg5,
			_09_bg6,
			_MAX,
		};

		/// <summary>
		/// Set in Start and cleared in OnDestroy, so it is null before this component starts.
		/// </summary>
		public static OceanKing_AudioManager Instance = null;

		public AudioClip[] m_Sound_Clips;
		public AudioClip[] m_BGM_Clips;

        public AudioSource[] m_Sound_AudioSources;
		public AudioSource m_BGM_AudioSource;

        /// <summary>
        /// Gates Play calls; m_bIsSystemMute holds the setting that Update copies back into it.
        /// </summary>
        public bool m_bIsMute = false;
        private bool m_bIsSystemMute = false;

        //for Wave
        float tick = 0.0f;
        /// <summary>
        /// Seconds until the next wave sound, drawn in Start and redrawn after each play.
        /// </summary>
        float randTick = 0.0f;
        float waveSoundTick = 0.0f;
		
		/// <summary>
		/// Sets both flags and mutes every pooled source and the music source, so audio already
		/// playing goes silent too, not only later calls.
		/// </summary>
		public void SyncMute(bool bMute)
		{
			m_bIsMute = bMute;
			m_bIsSystemMute = bMute;

			for(int i = 0; i < m_Sound_AudioSources.Length; i++)
			{
				m_Sound_AudioSources[i].mute = bMute;
			}
			m_BGM_AudioSource.mute = bMute;
		}

		public void Play(Sound id, float volume = 1f, bool loop = false)
		{
			// While muted, the request is dropped, not queued.
			if (m_bIsMute)
				return;
			
			int soundId = (int)id;
			if(soundId < m_Sound_Clips.Length)
			{
				// Uses the first idle source; if every source is busy the effect is not played.
				for(int i = 0; i < m_Sound_AudioSources.Length; i++)
				{
					if(!m_Sound_AudioSources[i].isPlaying)
					{
						// A looping effect starts only when no source already plays the same clip,
						// keeping one copy of each loop; the loop still stops at this idle source,
						// so a duplicate request does nothing.
						if(loop)
						{
							AudioSource audio = FindPlaying(id);
							if(audio == null)
							{
								m_Sound_AudioSources[i].loop = true;
								m_Sound_AudioSources[i].clip = m_Sound_Clips[soundId];
								m_Sound_AudioSources[i].volume = volume;
                                m_Sound_AudioSources[i].Play();
							}
						}
						else
						{
							m_Sound_AudioSources[i].loop = false;
							m_Sound_AudioSources[i].clip = m_Sound_Clips[soundId];
							m_Sound_AudioSources[i].volume = volume;
                            m_Sound_AudioSources[i].Play();
						}
						break;
					}
				}
			}
		}

	    public void Stop(Sound id)
		{
			// Only the first source found playing the clip is stopped; clearing its clip leaves it
			// free for reuse.
			AudioSource audio = FindPlaying(id);
			if(audio != null)
			{
				audio.Stop();
				audio.clip = null;
			}
		}

		/// <summary>
		/// Matches by clip name plus isPlaying, so an idle source that still holds the clip is
		/// skipped; returns null for out-of-range ids or when nothing matches.
		/// </summary>
		public AudioSource FindPlaying(Sound id)
		{
			int soundId = (int)id;
			if(soundId < m_Sound_Clips.Length)
			{
				for(int i = 0; i < m_Sound_AudioSources.Length; i++)
				{
					if(m_Sound_AudioSources[i].clip != null)
					{
						if(m_Sound_AudioSources[i].clip.name == (m_Sound_Clips[soundId].name) &&
						   m_Sound_AudioSources[i].isPlaying == true)
						{
							return m_Sound_AudioSources[i];
						}
					}
				}
			}
			return null;
		}

		public void Play(BGM id, float volume)
		{
			int bgmId = (int)id;
			if(bgmId < m_BGM_Clips.Length)
			{
				// Clip, volume and loop are set even while muted and only Play is skipped, so the
				// track is assigned when sound comes back.
				m_BGM_AudioSource.clip = m_BGM_Clips[bgmId];
				m_BGM_AudioSource.volume = volume;
				m_BGM_AudioSource.loop = true;
				if(!m_bIsMute)
				{
					m_BGM_AudioSource.Play();
				}
			}
		}

        /// <summary>
        /// Stops sources but leaves their clips assigned; being idle, they are reused by the next
        /// Play.
        /// </summary>
        public void StopAllSound()
        {
            for (int i = 0; i < m_Sound_AudioSources.Length; i++)
            {
                if (m_Sound_AudioSources[i].clip != null)
                {
                    if (m_Sound_AudioSources[i].isPlaying == true)
                    {
                        m_Sound_AudioSources[i].Stop();
                    }
                }
            }
        }

		void Start () 
		{
			Instance = this;

            // Both flags start from the saved sound setting; the sources' mute properties are not
            // changed here.
            m_bIsSystemMute = !OceanKingGameData.IsSoundOn;
            m_bIsMute = !OceanKingGameData.IsSoundOn;

            // The first wave plays within 0–10 s of start.
            randTick = Random.Range(0.0f, 10.0f);
		}	
		
		void OnDestroy()
		{
			Instance = null;
		}

		void Update()
		{
			tick += Time.deltaTime;
			waveSoundTick += Time.deltaTime;
            // tick resets only when the flags differ, so once the first second has passed, a
            // direct change to m_bIsMute is reverted within about a second; only the music
            // source's mute is updated here.
            if (tick > 1.0f)
            {
                if (m_bIsSystemMute != m_bIsMute)
                {
                    tick = 0.0f;

                    m_bIsMute = m_bIsSystemMute;

                    m_BGM_AudioSource.mute = m_bIsMute;
                }
            }
            
			if(waveSoundTick > randTick)
			{
				waveSoundTick = 0.0f;

                // Later waves come every 63–80 s, e.g. a draw of 70 plays the next wave about 70 s
                // later; Play still drops it while muted.
                randTick = Random.Range(63.0f, 80.0f);
                
				Play(Sound._32_wave, 0.7f);
			}

		}
	}
}
