/*
 * After StartPing is called, FixedUpdate sends a numbered ping every 0.5 s and records its send
 * time by id. ReceivePong matches the id, halves the round trip and rounds it to milliseconds. It
 * then displays the result and folds it into a running average, which is sent to analytics every
 * 60 s. The last measured ping is sent along with the next ping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class UIPing : MonoBehaviour
{
	public Text textPing;
	private int pingIndex;
	/// <summary>
	/// Stays -1 until the first pong arrives.
	/// </summary>
	public static int averagePing = -1;
	private bool stateSendPing;
	private float cooldownSendPing = 0;
	private float cooldownSendPingAnalytics = 0;
	private float lastCalculatedPing = 0;
	string strPing = string.Empty;
	Dictionary<string, float> pingStartTime = new Dictionary<string, float>();
	List<int> stackPing = new List<int>();
	int stackLength = 10;

	public void StartPing()
	{
		stateSendPing = true;
	}

	void FixedUpdate()
	{
		if (!stateSendPing)
			return;

		if (cooldownSendPing <= Time.time) {
			cooldownSendPing = Time.time + 0.5f;
			SendPing();
		}
		if (cooldownSendPingAnalytics <= Time.time) {
			cooldownSendPingAnalytics = Time.time + 60;
			SendPingAnalytics();
		}
	}

	void SendPing()
	{
		pingIndex++;
		pingStartTime.Add(pingIndex.ToString(), Time.time);
		ClientCommand command = GameManager.GM.commands.SendPing(pingIndex.ToString(), lastCalculatedPing);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	public void ReceivePong(Hashtable data)
	{
		string key = (string)data["msg"];
		if (pingStartTime.ContainsKey(key)) {
			// Example: a ping sent at 10.00 s with its pong at 10.12 s gives 0.06 s, which rounds
			// to 60 ms.
			float newPing = (Time.time - pingStartTime[key]) / 2;
			newPing = (float)System.Math.Round(newPing * 1000f, 0);
			CountAveragePing((int)newPing);
			strPing = newPing + " ms";
			textPing.text = strPing;
			lastCalculatedPing = newPing;
		}
	}

	void CountAveragePing(int ping)
	{
		stackPing.Add(ping);
		// A sample is added first and the oldest is dropped when the count reaches 10, so at most
		// 9 samples remain. The average uses integer division: samples 40 and 41 give 81 / 2 = 40.
		if (stackPing.Count >= stackLength)
			stackPing.RemoveRange(0, 1);
		averagePing = (stackPing.Sum() / stackPing.Count);
	}

	public static float GetAveragePing()
	{
		return averagePing;
	}


	void SendPingAnalytics()
	{
		GUAInterface.AveragePing(ProfilesManager.ip, averagePing);
		Logger.LogWarning("Send AveragePing to analytics: " + ProfilesManager.ip + "->" + averagePing + "ms");
	}
}
