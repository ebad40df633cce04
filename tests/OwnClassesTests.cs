using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's own Compressor and Transition on the paths their callers take.</summary>
    public class OwnClassesTests
    {
        [Fact]
        public void CompressedSaveUnpacksToTheSameBytes()
        {
            var dir = World.NewDevice();
            Directory.CreateDirectory(dir);
            var save = Path.Combine(dir, "0.sav");
            var bytes = new byte[70000];
            new System.Random(4).NextBytes(bytes);
            File.WriteAllBytes(save, bytes);

            var packed = Compressor.Compress(save);   // CloudSaveManager uploads this
            File.Delete(save);
            new Compressor { filePathToWork = packed }.DoDecompress();   // and unpacks a download like this
            Assert.Equal(save + ".gz", packed);
            Assert.Equal(bytes, File.ReadAllBytes(save));
        }

        [Fact]
        public void ChangeSceneFadesIntoTheNamedSceneAndLiftsTheFade()
        {
            World.Boot();
            Object.FindObjectOfType<SceneController>().ChangeScene("MainMenu");
            World.RunUntil(() => Engine.ActiveScene.name == "MainMenu", 3, "MainMenu");
            var fade = GameObject.Find("Transition").transform.Find("Fade").gameObject;
            World.RunUntil(() => !fade.activeSelf, 2, "fade lifted");
        }
    }
}
