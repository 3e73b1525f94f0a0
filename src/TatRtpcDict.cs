/*
 * Global name-to-value store for control parameters, reached through a static Instance. Each
 * construction makes the new dictionary that Instance. GetValue reads values, and unknown names
 * give 0. SetValue adds or updates a value, prunes subscribers that have no children, and asks the
 * rest to recheck their parameters.
 */
using System.Collections.Generic;

public class TatRtpcDict : Dictionary<string, float> 
{
	/// <summary>
	/// hasSetup is never set to true, so every new dictionary replaces the static Instance.
	/// </summary>
	bool hasSetup = false;
	private static TatRtpcDict _instance;
	public static TatRtpcDict Instance {get {return _instance;}}

    public static List<TatInstance> Subscribers = new List<TatInstance>();

	public TatRtpcDict()
	{
		EnsureSetup();
	}

	void EnsureSetup()
	{
		if (hasSetup)
			return;
		//Cache the instance from the manager
		_instance = this;
	}

	public static float GetValue(string valueName)
	{
		if (Instance.ContainsKey (valueName))
			return Instance[valueName];
		else
			return 0f;
	}

	/// <summary>
	/// New names are added; existing entries are written only when the value differs. Either
	/// change refreshes the playing subscribers.
	/// </summary>
	public static void SetValue(string valueName, float value)
	{
		// While no dictionary has been constructed, values set here are discarded.
		if (Instance != null)
		{
			if (!Instance.ContainsKey(valueName))
				Instance.Add(valueName, value);
			else if (Instance[valueName] != value)
			{
				Instance[valueName] = value;
			}
			else
				return;

			if (Instance.CheckSubscribers(valueName))
			{
				for (int j = 0; j < Subscribers.Count; j++)
					Subscribers[j].CheckParameters();
			}
        }
	}

	/// <summary>
	/// Drops subscribers whose instances have no children, stepping back after each removal, and
	/// always returns true.
	/// </summary>
	private bool CheckSubscribers(string rtpcName)
	{
		for (int j = 0; j < Subscribers.Count; j++)
		{
			if (Subscribers[j].instanceChildren.Count > 0)
			{
				continue;
            }
            else
            {
                Subscribers.Remove(Subscribers[j]);
                j--;
            }
		}

		return true;
    }
}
