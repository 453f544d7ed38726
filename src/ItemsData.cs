/*
 * Holds the list of shop units as an asset loaded from Resources at "Data/ItemsData" on first
 * access to Instance. Each Unit carries its display texture, engine sound and balance values, plus
 * a lock state that is cached in memory and stored in player prefs under a key built from the
 * unit's name.
 */
using UnityEngine;

using System.Collections.Generic;

using DTools;

[CreateAssetMenu(menuName = "Scriptables/ItemsData", fileName = "ItemsData.asset")]
public class ItemsData : ScriptableObject
{
    private static ItemsData m_instance;
	public static ItemsData Instance
	{
		get
		{
            if(m_instance == null)
                m_instance = Resources.Load<ItemsData>("Data/ItemsData");
            return m_instance;
		}
	}

    [System.Serializable]
    public class Unit
    {
        public string name;
        public Texture texture;
        public AudioClip engineSoundClip;
        [Range(0f, 1f)] public float engineSoundVolume = 1f;
        public Balance balance;

        [SerializeField]
        private bool initialLock;
        private bool? m_isLocked;

        public System.Action<bool> OnSetLock;

        public bool IsLocked
        {
            get
            {
                // On first read a unit counts as locked only if initialLock is set and the stored
                // pref, which defaults to true when absent, is also true; with initialLock false
                // it reads as unlocked until the setter runs.
                if(m_isLocked is null)
                    m_isLocked = initialLock && PrefsLock;
                return m_isLocked.Value;
            }
            set
            {
                // The setter updates the cache, the stored pref and any listeners together, so
                // later reads skip the prefs lookup.
                m_isLocked = value;
                PrefsLock = value;
                OnSetLock?.Invoke(value);
            }
        }

        /// <summary>
        /// Units sharing a name share one stored lock state.
        /// </summary>
        private string PrefsKey { get { return "Shop_Item_" + name; }}

		private bool PrefsLock
        {
            get { return PlayerPrefsUtility.Get(PrefsKey, true); }
            set { PlayerPrefsUtility.Set(PrefsKey, value); }
        }

        [System.Serializable]
        public class Balance
        {
            public float maxFuel;
            public float angularDamping;
            public float gasForce;
        }
    }
    public List<Unit> units;
}
