using System.Linq;
using JalnoVik.Training.SynchronizeSwimming;
using Xunit;
using Xunit.Abstractions;

namespace JalnoVik.Tests.Games
{
    public class SyncSwimmingTests : MiniGameTest
    {
        private readonly ITestOutputHelper log;
        public SyncSwimmingTests(ITestOutputHelper log) { this.log = log; }

        [Fact]
        public void Explore()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            UnityEngine.Engine.RunFrames(30);
            log.WriteLine("menu 30 frames " + sw.ElapsedMilliseconds);
            Play("tap TrainingButton HomeMenuButtonEvent");
            var t1 = sw.ElapsedMilliseconds; UnityEngine.Engine.RunFrames(30);
            log.WriteLine("training menu 30 frames " + (sw.ElapsedMilliseconds - t1));
            Play("tap SynchronizeSwimming@SynchronizeSwimmingIcon TrainingSportButtonEvent TrainingSportButtonHandler");
            t1 = sw.ElapsedMilliseconds; UnityEngine.Engine.RunFrames(30);
            log.WriteLine("popup 30 frames " + (sw.ElapsedMilliseconds - t1));
            Play("tap ManualButton TrainingManualButtonEvent");
            t1 = sw.ElapsedMilliseconds; UnityEngine.Engine.RunFrames(30);
            log.WriteLine("tutorial 30 frames " + (sw.ElapsedMilliseconds - t1));
            UnityEngine.Engine.RunFrames(30);
            t1 = sw.ElapsedMilliseconds; UnityEngine.Engine.RunFrames(30);
            log.WriteLine("tutorial 30 frames " + (sw.ElapsedMilliseconds - t1));
            StartTraining("SynchronizeSwimming");
            log.WriteLine("start " + sw.ElapsedMilliseconds);
            log.WriteLine("cameras " + UnityEngine.Object.FindObjectsOfType<UnityEngine.Camera>().Length + " behaviours " + UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>().Length + " swimmers " + UnityEngine.Object.FindObjectsOfType<SwimmerScript>().Length);
            log.WriteLine("objects " + UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>().Length + " colliders " + UnityEngine.Object.FindObjectsOfType<UnityEngine.Collider>().Length);
            var t0 = sw.ElapsedMilliseconds; for (int i = 0; i < 30; i++) UnityEngine.Physics.RaycastAll(new UnityEngine.Ray(UnityEngine.Vector3.zero, UnityEngine.Vector3.forward));
            log.WriteLine("30 raycasts " + (sw.ElapsedMilliseconds - t0));
            t0 = sw.ElapsedMilliseconds; for (int i = 0; i < 30; i++) { var c = UnityEngine.Camera.main; }
            log.WriteLine("30 camera.main " + (sw.ElapsedMilliseconds - t0));
            t0 = sw.ElapsedMilliseconds; UnityEngine.Engine.RunFrames(30);
            log.WriteLine("30 frames " + (sw.ElapsedMilliseconds - t0));
            Play("wait 5");
            log.WriteLine("w5 " + sw.ElapsedMilliseconds);
            Play("wait 5");
            log.WriteLine("w10 " + sw.ElapsedMilliseconds);
            Play("wait 5");
            log.WriteLine("w15 " + sw.ElapsedMilliseconds);
            var cam = UnityEngine.Camera.main;
            log.WriteLine("cam " + cam.gameObject.name + " " + cam.transform.position + " " + cam.transform.eulerAngles + " scene " + cam.gameObject.scene.name + " ortho " + cam.orthographicSize);
            foreach (var s in UnityEngine.Object.FindObjectsOfType<SwimmerScript>())
                log.WriteLine(s.name + " " + s.transform.position + " style " + s.style + " screen " + cam.WorldToScreenPoint(s.transform.position) + " col " + s.GetComponent<UnityEngine.Collider>().enabled);
            var order = UnityEngine.Object.FindObjectsOfType<SwimmerScript>().OrderByDescending(x => System.Math.Round(cam.WorldToScreenPoint(x.transform.position).y)).ThenBy(x => cam.WorldToScreenPoint(x.transform.position).x).ToList();
            int a = 0; int b = order.FindIndex(1, x => x.style == order[0].style);
            log.WriteLine("pair " + (a+1) + " " + (b+1));
            Play("click Swimmer(Clone)#" + (a + 1), "click Swimmer(Clone)#" + (b + 1), "wait 1");
            log.WriteLine(output.ToString().Split('\n').Where(l => l.StartsWith("no ") ).Count() + "");
            log.WriteLine(string.Join("\n", UnityEngine.Engine.Exceptions));
            log.WriteLine(Shown.Split((char)10).Where(l => l.Contains("score") || l.Contains("timer")).Aggregate("", (x, y) => x + " | " + y));
        }
    }
}
