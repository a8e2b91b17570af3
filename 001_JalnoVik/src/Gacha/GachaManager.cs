/*
 * Holds the latest gacha result on a static singleton so the overlay "Gacha" scene can read it.
 * StartGachaSequence broadcasts a busy status, stores the list on the instance, then loads that
 * scene. It relies on Awake having run first, because every access goes through the static
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

using CyroNix.Utility;
using JalnoVik.Data;

namespace JalnoVik.Gacha
{
    public class GachaManager : MonoBehaviour
    {
        static GachaManager instance;
        public static GachaManager Instance
        {
            get { return instance; }
        }
        
        List<UnitData> gachaResult;
        public List<UnitData> GachaResult
        {
            get { return gachaResult; }
        }

        bool isInitialized;

        void Awake()
        {
            instance = this;
            InitializeGachaManager();
        }

        public void InitializeGachaManager()
        {
            if(!instance.isInitialized)
            {
                isInitialized = true;
            }
        }

        public static void StartGachaSequence(List<UnitData> _gachaResult)
        {
            Messenger.Broadcast<string>("ChangePlayerStatus", "Busy");
            instance.gachaResult = _gachaResult;
            SceneController.LoadScene("Gacha", LoadType.Overlay);
        }
    }
}
