/*
 * Counts named game events and calls a registered delegate once the count reaches a threshold,
 * either on every multiple of it or a single time after it is passed. A lazily created singleton
 * keeps one Condition per event name in a dictionary. SetTriggerCondition must run before
 * EventOccurs, because events with no registered condition are ignored. Conditions flagged
 * saveToLocal are written to PlayerPrefs after each counted event or stop, and are read back when
 * the condition is registered again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine;

public class EventTrigger
{
	public delegate void EventOccurDelegate ();

	/// <summary>
	/// Per-event state: eventTimes counts calls to EventOccurs, triggerTimes counts firings, and
	/// times is the threshold they are compared against.
	/// </summary>
	[Serializable]
	private class Condition:ISerializable
	{
		public string eventName;
		public int triggerTimes;
		public int eventTimes;
		public int times;
		public bool repeated;
		public bool saveToLocal;
		public bool stopped;
		/// <summary>
		/// Not stored by either serialization path, so a loaded condition gets its delegate only
		/// from SetTriggerCondition.
		/// </summary>
		public EventOccurDelegate triggerFunc;

		public Condition ()
		{
			
		}

		/// <summary>
		/// Reads the same keys that GetObjectData writes; triggerFunc is not among them.
		/// </summary>
		public Condition (SerializationInfo info, StreamingContext context)
		{
			eventName = (string)info.GetValue ("eventName", typeof(string));
			triggerTimes = (int)info.GetValue ("triggerTimes", typeof(int));
			eventTimes = (int)info.GetValue ("eventTimes", typeof(int));
			times = (int)info.GetValue ("times", typeof(int));
			repeated = (bool)info.GetValue ("repeated", typeof(bool));
			saveToLocal = (bool)info.GetValue ("saveToLocal", typeof(bool));
			stopped = (bool)info.GetValue ("stopped", typeof(bool));
		}

		public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue ("eventName", eventName);
			info.AddValue ("triggerTimes", triggerTimes);
			info.AddValue ("eventTimes", eventTimes);
			info.AddValue ("times", times);
			info.AddValue ("repeated", repeated);
			info.AddValue ("saveToLocal", saveToLocal);
			info.AddValue ("stopped", stopped);
		}
	}

	private Dictionary<string, Condition> triggerConditons = new Dictionary<string, Condition> ();
	private static EventTrigger _instance = null;

	/// <summary>
	/// Created on first access and not attached to any scene object, so its state lives for the
	/// whole process.
	/// </summary>
	public static EventTrigger instance {
		get {
			if (_instance == null) {
				_instance = new EventTrigger ();
			}
			return _instance;
		}
	}

	public void SetTriggerCondition (string eventName, int times, bool repeated, bool saveToLocal, EventOccurDelegate eventOccurDelegate)
	{
		Condition condition = null;

		// Loading first lets stored counts and the stopped flag carry over; without saveToLocal a
		// fresh Condition replaces any existing entry, so its counts restart at zero.
		if (saveToLocal) {
			condition = LoadCondition (eventName);	
		}

		if (condition == null) {
			condition = new Condition ();
			condition.eventName = eventName;
		}

		// These four values always come from the arguments, even when a stored condition was
		// loaded.
		condition.times = times;
		condition.repeated = repeated;
		condition.saveToLocal = saveToLocal;
		condition.triggerFunc = eventOccurDelegate;

		triggerConditons [eventName] = condition;

	}

	public bool EventOccurs (string eventName)
	{
		Condition condition;
		if (!triggerConditons.TryGetValue (eventName, out condition)) {
            return false;
        }
        // A stopped event is not counted and is not saved.
        if (condition.stopped) {
            return false;
        }
        bool triggerTriggered = false;
        condition.eventTimes ++;
        // With times 3 this fires on events 3, 6, 9 and so on; times must be nonzero here because
        // it is the modulo divisor.
        if (condition.repeated && ((condition.eventTimes % condition.times) == 0)) {
            condition.triggerTimes++;
            if(condition.triggerFunc != null){
                condition.triggerFunc();
            }
            triggerTriggered = true;
        } else if (((condition.eventTimes) > condition.times) && (condition.triggerTimes == 0)) {
            condition.triggerTimes++;
            if(condition.triggerFunc != null){
                condition.triggerFunc();
            }
            triggerTriggered = false;
        }

        if(condition.saveToLocal){
            SaveCondition(condition);
        }
		// True only when the repeated branch fired.
		return triggerTriggered;
	}

    public void StopTrigger(string eventName){
        Condition condition;
		if (!triggerConditons.TryGetValue (eventName, out condition)) {
            return;
        }
        // A saved stopped flag is kept by SetTriggerCondition, so the event stays stopped in later
        // sessions.
        condition.stopped = true;
        if(condition.saveToLocal){
            SaveCondition(condition);
        }
    }

	/// <summary>
	/// Each condition is stored under its event name as Base64 of the fields SaveCondition writes,
	/// and they must be read back in that same order.
	/// </summary>
	private Condition LoadCondition (string eventName)
	{
        string data = PlayerPrefs.GetString (eventName);
        // A missing key reads as empty, meaning nothing is stored.
        if (data == string.Empty) {
            return null;
        }
        byte[] b;
        try {
            b = Convert.FromBase64String(data);
        } catch (System.Exception e) {
            // Data that is not valid Base64 is deleted, so it is not parsed again.
            PlayerPrefs.DeleteKey(eventName);
            Debug.Log (e.Message);
            return null;
        }

        Stream streamRead = new MemoryStream (b);
		BinaryReader reader = new BinaryReader (streamRead);
        Condition condition = new Condition ();
        try {
            condition.eventName = reader.ReadString ();
            condition.triggerTimes = reader.ReadInt32 ();
            condition.eventTimes = reader.ReadInt32 ();
            condition.times = reader.ReadInt32 ();
            condition.repeated = reader.ReadBoolean ();
            condition.saveToLocal = reader.ReadBoolean ();
            condition.stopped = reader.ReadBoolean ();
            // A record whose stored name differs from its key is rejected, and a fresh condition
            // is used instead.
            if (condition.eventName != eventName) {
                condition = null;
            }
		}catch(System.Exception e){
			condition = null;
            Debug.Log("serialize error: " + e.Message);
        } finally {
            streamRead.Close ();
        }
		return condition;
	}

	private void SaveCondition (Condition condition)
	{
        MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter (stream);
        // A null name is written as empty so the writer does not throw.
        writer.Write (condition.eventName ?? string.Empty);
        writer.Write (condition.triggerTimes);
        writer.Write (condition.eventTimes);
        writer.Write (condition.times);
        writer.Write (condition.repeated);
        writer.Write (condition.saveToLocal);
        writer.Write (condition.stopped);
        writer.Flush ();
		PlayerPrefs.SetString (condition.eventName, Convert.ToBase64String(stream.ToArray()));
        stream.Close();
    }
}
