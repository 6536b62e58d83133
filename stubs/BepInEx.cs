// Stand-in for the BepInEx loader's plug-in types; logs go to the console.
using System.Reflection;

namespace BepInEx {
 public class BepInPlugin(string GUID,string Name,string Version) : Attribute { public string GUID=GUID,Name=Name,Version=Version; }
 public class BaseUnityPlugin : UnityEngine.MonoBehaviour { protected Logging.ManualLogSource Logger=>field??=new(GetType().GetCustomAttribute<BepInPlugin>().Name); }
}
namespace BepInEx.Logging {
 public class ManualLogSource(string source) {
  /// <summary>
  /// Writes straight to the console; BepInEx sends logs through listeners.
  /// </summary>
  public void LogInfo(object data)=>Console.WriteLine($"[Info :{source}] {data}");
  public void LogError(object data)=>Console.WriteLine($"[Error:{source}] {data}");
 }
}
