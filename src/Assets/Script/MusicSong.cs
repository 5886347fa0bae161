/// <summary>
/// The two values MAIN_SONG_1 and MAIN_SONG_2 that pick a song.
/// </summary>
public enum MusicSong
{
    MAIN_SONG_1, MAIN_SONG_2
}
