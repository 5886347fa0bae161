/*
 * Plays sound effects and background music through two AudioSources, and keeps a mute toggle in
 * PlayerPrefs under "Muted". Initialize applies the stored mute state to both sources and
 * subscribes to the GameStart message so music starts then. PlaySound maps a SoundType to its clip
 * and records it in previousSound, which decides whether the next clip cuts off the one still
 * playing. Mute flips the stored flag, applies it through Change and saves it; Change also
 * broadcasts one of two audio messages depending on the flag.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
    public AudioSource sfxSource;
    public AudioSource musicSource;

    [Header("Audio Sounds")]
    // All of the audio sounds 
    public AudioClip unlockSound;
    public AudioClip upgradeSound;
    public AudioClip clickSound;
    [Header("Businesses")]
    public AudioClip businessInvest;
    public AudioClip businessLevelup;
    public AudioClip businessLevelupMax;
    [Header("Alchemy")]
    public AudioClip alchemyChestOpen;
    public AudioClip alchemyRewardShown;
    [Header("Summons")]
    public AudioClip summonBolt;
    public AudioClip summonDestroy;
    [Header("Property")]
    public AudioClip propertyBuy;

    [Header("Dialog")]
    public AudioClip continueDialog;

    // Fancy header just for music below
    [Space]
    [Header("Audio Music")]
    public AudioClip backgroundMusic1;
    public AudioClip backgroundMusic2;

    /// <summary>
    /// Set only when PlaySound finds a matching case, so an unmatched SoundType leaves the last
    /// played effect in place.
    /// </summary>
    SoundType previousSound;

    public void Initialize()
    {
        // PlayerPrefs.GetInt returns 0 when the key has never been saved, so a first run starts
        // unmuted.
        int muted = PlayerPrefs.GetInt("Muted");
        Change(muted);
        GameManager.Instance.MessagingManager.Subscribe(MessagingManager.MessageType.GameStart, StartPlayingMusic);
    }


    public void PlaySound(SoundType sound)
    {
        // With no effects source assigned, every sound request is silently ignored.
        if (sfxSource == null)
        {
            return;
        }
        // The current effect is stopped before each new one, except when an invest sound arrives
        // while a level-up or max level-up sound is still playing; then the invest clip is layered
        // on top and the level-up sound finishes.
        if ( !(sfxSource.isPlaying && sound == SoundType.BUSINESS_INVEST && (previousSound == SoundType.BUSINESS_MAX_LEVELUP || previousSound == SoundType.BUSINESS_LEVELUP)))
        {
            sfxSource.Stop();
        }
      
        // SoundType values with no case here play nothing, but the source may already have been
        // stopped above.
        switch (sound)
        {
            case SoundType.UNLOCK:
                sfxSource.PlayOneShot(unlockSound);
                previousSound = sound;
                break;
            case SoundType.UPGRADE:
                sfxSource.PlayOneShot(upgradeSound);
                previousSound = sound;
                break;
            case SoundType.CLICK:
                sfxSource.PlayOneShot(clickSound);
                previousSound = sound;
                break;
            case SoundType.ALCHEMY_CHEST_OPEN:
                sfxSource.PlayOneShot(alchemyChestOpen);
                previousSound = sound;
                break;
            case SoundType.ALCHEMY_REWARD_SHOWN:
                sfxSource.PlayOneShot(alchemyRewardShown);
                previousSound = sound;
                break;

            case SoundType.BUSINESS_INVEST:
                sfxSource.PlayOneShot(businessInvest);
                previousSound = sound;
                break;
            case SoundType.BUSINESS_LEVELUP:
                sfxSource.PlayOneShot(businessLevelup);
                previousSound = sound;
                break;
            case SoundType.BUSINESS_MAX_LEVELUP:
                sfxSource.PlayOneShot(businessLevelupMax);
                previousSound = sound;
                break;
            case SoundType.SUMMON_BOLT:
                sfxSource.PlayOneShot(summonBolt);
                previousSound = sound;
                break;
            case SoundType.SUMMON_DESTROY:
                sfxSource.PlayOneShot(summonDestroy);
                previousSound = sound;
                break;
            case SoundType.PROPERTY_BUY:
                sfxSource.PlayOneShot(propertyBuy);
                previousSound = sound;
                break;
            case SoundType.DIALOG_CONTINUE:
                sfxSource.PlayOneShot(continueDialog);
                previousSound = sound;
                break;
        }
    }

    public void PlaySong(MusicSong song)
    {
        if (musicSource == null)
        {
            return;
        }
        // Music is stopped before the switch, so an unmatched MusicSong leaves the game silent.
        musicSource.Stop();
        switch (song)
        {
            case MusicSong.MAIN_SONG_1:
                musicSource.clip = backgroundMusic1;
                musicSource.Play();
                break;
            case MusicSong.MAIN_SONG_2:
                musicSource.clip = backgroundMusic2;
                musicSource.Play();
                break;
        }
    }
    /// <summary>
    /// Callback for the GameStart message subscribed in Initialize; it always starts the second
    /// background track.
    /// </summary>
    public void StartPlayingMusic()
    {
        PlaySong(MusicSong.MAIN_SONG_2);
    }

    public void Mute()
    {
        int muted = PlayerPrefs.GetInt("Muted");
        // Toggles the stored flag, for example 0 becomes 1 and 1 becomes 0; any other nonzero
        // value becomes 0.
        muted = muted == 0 ? 1 : 0;
        Change(muted);

        // The new value is saved only after it has been applied to the sources.
        PlayerPrefs.SetInt("Muted", muted);
    }

    private void Change(int muted)
    {
        // Any nonzero value mutes both sources together; there is no separate mute for music or
        // effects.
        sfxSource.mute = muted != 0;
        musicSource.mute = muted != 0;
        if (muted == 0)
            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.Audio_Off);
        else
            GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.Audio_On);
    }

}
