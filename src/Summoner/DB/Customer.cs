/*
 * A Unity component that starts AssetManager initialization with an empty completion callback and
 * draws its log text on each GUI pass, beside a plain Customer record of four properties.
 */
using UnityEngine;
using System;

namespace Summoner.DB
{
    public class AvroTest : MonoBehaviour
    {
        private static Action scb;
        private string _log = "";

        void Start()
        {
            AssetManager.Init(() =>
            {
            });
        }

        void OnGUI()
        {
            GUILayout.Label(_log);
        }
    }

    public class Customer
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsActive { get; set; }
    }
}
