/*
 * Maps text commands to WAV files in a configured folder and plays them through one shared
 * SoundPlayer. AddToPlayList builds the file path, sets it as the player's location and loads it.
 * The LoadCompleted handler then plays the loaded sound, ignoring any exception. Dispose detaches
 * that handler and disposes the player.
 */
using System;
using System.Collections.Generic;
using System.Media;

public class CSoundManager : IDisposable
{
    private List<string> myPlayList;
    private SoundPlayer mySoundPlayer;
    /// <summary>
    /// Folder without a trailing backslash, since AddToPlayList inserts one before the file name.
    /// </summary>
    private string mySoundFilesPath; 
    public CSoundManager()
    {
        myPlayList = new List<string>();
        myPlayList.Capacity = 10;
        mySoundPlayer = new SoundPlayer();
        mySoundPlayer.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(mySoundPlayer_LoadCompleted);
    }
    public string SoundFilesPath
    {
        get { return mySoundFilesPath; }
        set { mySoundFilesPath = value; }
    }

    public bool AddToPlayList(string strToPlay)
    {
        // Drops the three-character prefix; a command shorter than that leaves nothing to play. "AB
        // hi there.\r" becomes "hi there." and then maps to the file "hi_there_.wav".
        string sSoundToPlay = strToPlay.Length < 3 ? "" : strToPlay.Substring(3).TrimEnd(new char[] { '\r', ' ' });
        if (!string.IsNullOrEmpty(sSoundToPlay))
        {
            //Create full path sound location
            string sSoundFileLocation = string.Concat(mySoundFilesPath, "\\", sSoundToPlay.Replace(' ', '_').Replace('.','_'), ".wav");
            mySoundPlayer.SoundLocation = sSoundFileLocation;
            mySoundPlayer.Load();
            return true;
        }
        return false;
    }

    public void StopPlaying()
    {
        mySoundPlayer.Stop();
    }

    void mySoundPlayer_LoadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        try
        {
            if (mySoundPlayer.IsLoadCompleted)
            {
                // PlaySync blocks the handler's thread until the sound finishes.
                mySoundPlayer.PlaySync();
            }
        }
        catch (Exception)
        {
            //don't really care
        }
    }
    #region IDisposable Members

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            cleanup();
    }

    void cleanup()
    {
        // A new delegate for the same instance method compares equal to the subscribed one, so
        // this removes the subscription.
        mySoundPlayer.LoadCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(mySoundPlayer_LoadCompleted);
        mySoundPlayer.Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppresses finalization, since cleanup has already run.
        GC.SuppressFinalize(this);
    }
    #endregion
}
