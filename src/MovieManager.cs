/*
 * Plays movies one after another from a queue, with an optional callback for each. addMovieInfo
 * appends entries, and play() takes the first one and creates a GameObject with a MoviePlayer that
 * plays it, with finishedMovie as the finish callback. When a movie ends, finishedMovie calls that
 * movie's callback and then either plays the next queued entry on the same player or destroys the
 * player object once the queue is empty. Entries must be queued before play() is called, because
 * play() asserts the queue is not empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 動画を再生するクラス.
/// </summary>
public class MovieManager : SingletonBase<MovieManager> {

    /// <summary>
    /// Pairs a movie with the callback to run when it finishes; the queue holds these.
    /// </summary>
    private class PlayListContainer {
        private MoviePlayer.MovieInfo _movieInfo;
        private Action<MoviePlayer.MovieInfo> _finishedMovieCallback;

        public PlayListContainer( MoviePlayer.MovieInfo movieInfo, Action<MoviePlayer.MovieInfo> finishedMovieCallback ) {
            _movieInfo = movieInfo;
            _finishedMovieCallback = finishedMovieCallback;
        }

        public MoviePlayer.MovieInfo movieInfo { get { return _movieInfo; } set { _movieInfo = value; } }

        public Action<MoviePlayer.MovieInfo> finishedMovieCallback { get { return _finishedMovieCallback; } set { _finishedMovieCallback = value; } }
    }

    /// <summary>
    /// Null once the last queued movie has finished.
    /// </summary>
    private PlayListContainer      _currentPlayListContainer = null;
    private Queue<PlayListContainer> _playList               = new Queue<PlayListContainer>();
    private GameObject             _moviePlayerObj           = null;
    private MoviePlayer            _moviePlayer              = null;

    public MoviePlayer.MovieInfo currentMovieInfo { get { return _currentPlayListContainer.movieInfo; } }
    
    /// <summary>
    /// 再生する動画の情報を一度にセットしてそのまま全部再生する.
    /// </summary>
    /// <param name="fileNames">File names.</param>
    public void play( params String[] fileNames ) {
        // For example, play("a", "b") queues two entries; "a" starts now and "b" starts from
        // finishedMovie when "a" ends.
        foreach( var fileName in fileNames ) {
            addMovieInfo( new MoviePlayer.MovieInfo( fileName ) );
        }
        play();
    }
    
    /// <summary>
    /// 再生する.
    /// </summary>
    public void play() {
        Sys.assert( _playList.Count > 0, "Please use addMovieInfo()." );
        _currentPlayListContainer = _playList.Dequeue();
        // Each play() call creates a new player object and replaces the stored references.
        _moviePlayerObj = new GameObject( "(MovieManager)MovieObject" );
        _moviePlayer = _moviePlayerObj.AddComponent<MoviePlayer>();
        _moviePlayer.play( _currentPlayListContainer.movieInfo, finishedMovie );
    }
    
    /// <summary>
    /// 再生する動画の情報をセットする.
    /// 再生したい動画の情報をセットするために使用します.
    /// finishedMovieCallbackはnullにしておく必要があります.
    /// </summary>
    /// <param name="movieInfo">Movie info.</param>
    public void addMovieInfo( MoviePlayer.MovieInfo movieInfo, Action<MoviePlayer.MovieInfo> finishedMovieCallback = null ) {
        // Movies are appended to the queue; any number may be added before play().
        _playList.Enqueue( new PlayListContainer( movieInfo, finishedMovieCallback ) );
    }


    private void finishedMovie() {
        // Ignores finish notices that arrive when nothing is current, such as after the queue has
        // run out.
        if( _currentPlayListContainer == null ) return;
        // The finished movie's callback runs before the next entry is taken from the queue.
        if( _currentPlayListContainer.finishedMovieCallback != null ) _currentPlayListContainer.finishedMovieCallback( _currentPlayListContainer.movieInfo );
        if( _playList.Count <= 0 ) {
            _currentPlayListContainer = null;
            // With nothing left, the player object is destroyed and nothing is current any more.
            GameObject.Destroy( _moviePlayerObj );
            return;
        }
        _currentPlayListContainer = _playList.Dequeue();
        // The same MoviePlayer component is reused for the next movie.
        _moviePlayer.play( _currentPlayListContainer.movieInfo, finishedMovie );
    }

}
