/*
 * Keeps a process-wide list of active video players, guarded by a lock on the list, with the
 * newest player at the front. It also remembers the last player removed. AddVideoPlayer uses that
 * memory to report whether an added player is new, and reports false only when re-adding the most
 * recently removed player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace branerix
{
public class VideoControl {
	private List<VideoPlayer> videoplayerList = new List<VideoPlayer>();
	private VideoPlayer lastPlayer;
	static VideoControl instance;

	/// <summary>
	/// The instance is created on first call outside any lock.
	/// </summary>
	public static VideoControl getInstance(){
		if (instance == null) {
			instance = new VideoControl ();
		}
		return instance;
	}

	public int getVideoListCount(){
		lock (videoplayerList) {
			return videoplayerList.Count;
		}
	}

	/// <summary>
	/// 获取播放器在播放器列表的索引
	/// </summary>
	/// <returns>The index.</returns>
	/// <param name="player">Player.</param>
	public int getIndex(VideoPlayer player){
		lock (videoplayerList) {
			return videoplayerList.IndexOf (player);
		}
	}

	/// <summary>
	/// 添加播放器到播放器列表
	/// </summary>
	/// <returns><c>true</c>, if video player was added, <c>false</c> otherwise.</returns>
	/// <param name="player">Player.</param>
	public bool AddVideoPlayer (VideoPlayer player) {
		lock (videoplayerList){
			bool isNewPlayer = true;
			if (!videoplayerList.Contains (player)) {
				// Inserting at index 0 makes getIndex return 0 for the newest player.
				videoplayerList.Insert (0, player);
				if (lastPlayer != null && lastPlayer == player) {
					isNewPlayer = false;
				}
			}
			// A player already in the list also yields true.
			return isNewPlayer;
		}
	}

	/// <summary>
	/// Removes the player.
	/// </summary>
	/// <param name="player">Player.</param>
	public void RemovePlayer (VideoPlayer player) {
		lock (videoplayerList){
			if (videoplayerList.Contains (player)) {
				// Only a player that was actually in the list is remembered, which is what
				// AddVideoPlayer later compares against.
				lastPlayer = player;
				videoplayerList.Remove (player);
			}
		}
	}

	public void RemoveAllPlayer (){
		lock (videoplayerList){
			// Clearing leaves lastPlayer unchanged.
			videoplayerList.Clear ();
		}
	}
}
}
