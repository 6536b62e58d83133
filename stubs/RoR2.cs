// Stand-in for the game's RoR2.CharacterModel: its renderers, and the OnEnable that the plug-in patches.
namespace RoR2 {
 public class CharacterModel : UnityEngine.MonoBehaviour {
  public struct RendererInfo { public UnityEngine.Renderer renderer;public UnityEngine.Material defaultMaterial; }
  public RendererInfo[] baseRendererInfos;
  void OnEnable(){}
 }
}
