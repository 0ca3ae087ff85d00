/*
 * Registers the scenes, loads the boot scene, then drives the player from console input and
 * output.
 */
using System;
using UnityEngine;

namespace QuavoTo.Example
{
	/// <summary>
	/// Unity の起動の代わり: シーン一覧を登録し、起動シーンを読み込んでプレイヤー（画面とタッチ）を動かす
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			Scenes.Register();
			Scenes.LoadBoot();
			Player.Run(Console.In, Console.Out);
		}
	}
}
