/*
 * Unity component that only holds an integer and two flags as public serialized fields; its empty
 * Start and Update hooks add no per-frame work.
 */
using UnityEngine;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
 

namespace IxmeLix
{
    public class BossStage_Object_KM : MonoBehaviour
    {
        public int m_spawnedUniqueID;
        public bool m_healsBoss;
        public bool m_killSelf;
         


        private void Start()
        {

        }


        private void Update()
        {

        }


    }
}
