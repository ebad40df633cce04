using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The order of the engine stand-in's life cycle, which every job rests on.</summary>
    public class EngineTests
    {
        class Probe : MonoBehaviour
        {
            public readonly List<string> log = new List<string>();
            void Awake() => log.Add("Awake");
            void OnEnable() => log.Add("OnEnable");
            IEnumerator Start()
            {
                log.Add("Start");
                yield return new WaitForSeconds(0.2f);
                log.Add("Resumed");
            }
            void Update() { if (!log.Contains("Update")) log.Add("Update"); }
            void OnDestroy() => log.Add("OnDestroy");
        }

        [Fact]
        public void SceneObjectAwakesThenStartsThenUpdatesAndCoroutineResumesAfterWait()
        {
            Engine.Reset();
            Engine.AddScene("Probe", () => new GameObject("probe", typeof(Probe)));
            Engine.LoadNow(0);
            var probe = Object.FindObjectOfType<Probe>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, probe.log);
            Engine.Frame();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, probe.log);
            Engine.Run(0.1f);
            Assert.DoesNotContain("Resumed", probe.log);
            Engine.Run(0.15f);
            Assert.Contains("Resumed", probe.log);

            Object.Destroy(probe.gameObject);
            Assert.True(probe);
            Engine.Frame();
            Assert.False(probe);
            Assert.Equal("OnDestroy", probe.log[probe.log.Count - 1]);
        }
    }
}
