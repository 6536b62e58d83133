/*
 * Tests drive the plug-in through Host and the stub engine. Load runs once, with its console
 * output captured. Each test spawns a model, runs frames so LateUpdate can act on it, and then
 * checks meshes, materials, log lines and component state. The checks also cover cleanup when the
 * model is destroyed and the plug-in's reaction to missing bones or parts.
 */
using MileTix;
using RoR2;
using UnityEngine;
using Xunit;
using Object=UnityEngine.Object;

// One class, so that tests sharing the clock and the console run in turn.
public class JobTests {
 /// <summary>
 /// Returns all the console output that a produces while it runs.
 /// </summary>
 static string Log(Action a){var o=Console.Out;var w=new StringWriter();Console.SetOut(w);a();Console.SetOut(o);return w+"";}
 static readonly string loaded;
 /// <summary>
 /// A static constructor runs once, so Load adds only one manager for all the tests.
 /// </summary>
 static JobTests()=>loaded=Log(Host.Load);
 /// <summary>
 /// Frame(0) gives one LateUpdate pass without moving the clock.
 /// </summary>
 static CharacterModel Fit(params string[] bones){var m=Host.Spawn("mdlDrifter",bones);Time.Frame(0);return m;}
 static SkinnedMeshRenderer R(CharacterModel m,int i)=>(SkinnedMeshRenderer)m.baseRendererInfos[i].renderer;
 /// <summary>
 /// Adding CharacterModel runs OnEnable at once, so GetComponent sees anything attached during that
 /// call.
 /// </summary>
 static SantaLook Look(string name)=>new GameObject(name).AddComponent<CharacterModel>().GetComponent<SantaLook>();

 [Fact] public void LoadAndAttach(){
  Assert.Contains("Santa Drifter ready",loaded);Assert.True(Look("MDLDRIFTER(Clone)"));Assert.False(Look("mdlCommando"));
  // Turning the model off and on calls OnDisable and then OnEnable again.
  var m=Host.Spawn("mdlCommando");m.enabled=false;m.enabled=true;
  Assert.True(m.GetComponent<SantaLook>());Object.Destroy(m.GetComponent<SantaLook>());Assert.False(m.GetComponent<SantaLook>());
 }

 [Fact] public void Suit(){
  CharacterModel m=null;Assert.Contains("Santa fitted to mdlDrifter",Log(()=>m=Fit("head","chest")));
  var mesh=R(m,0).sharedMesh;var coat=R(m,0).sharedMaterial;//chest, second, is at y=2
  // Bone indices follow the order passed to Fit, so index 1 is chest and 0 is head.
  Assert.Equal(("North Pole Drifter",15,new Vector3(-.5f,2,0),1,new Vector3(0,1.5f,0),0,new Vector2(1.5f/3,.5f)),(mesh.name,mesh.vertices.Length,mesh.vertices[0],mesh.boneWeights[0].boneIndex0,mesh.vertices[12],mesh.boneWeights[12].boneIndex0,mesh.uv[3]));
  Assert.Equal("Santa velvet",coat.name);Assert.Same(coat,m.baseRendererInfos[0].defaultMaterial);
  Assert.Equal(new Color32(200,20,30,255),coat.GetTexture("_MainTex").GetPixel(0,0));
 }

 [Fact] public void Sack(){
  // The old material is kept to show that the frame swaps in a new one and leaves the old one
  // white.
  var m=Host.Spawn("mdlDrifter");var old=R(m,1).sharedMaterial;Time.Frame(0);var sack=R(m,1).sharedMaterial;
  Assert.Same(sack,m.baseRendererInfos[1].defaultMaterial);
  Assert.Equal((new Color(1.4f,.21f,.19f,1),Color.white),(sack.GetColor("_Color"),old.GetColor("_Color")));
 }

 [Fact] public void Keep(){
  var m=Fit();var r=R(m,0);var suit=r.sharedMesh;var coat=r.sharedMaterial;
  // Both are overwritten to imitate another change. The look must still leave them at 0.3 s, and
  // restore them once the clock reaches 0.4 s.
  var old=r.sharedMesh=new Mesh();r.sharedMaterial=m.baseRendererInfos[0].defaultMaterial=new Material("old");
  Time.Frame(.3f);Assert.Same(old,r.sharedMesh);
  Time.Frame(.1f);Assert.Same(suit,r.sharedMesh);Assert.Same(coat,r.sharedMaterial);
 }

 [Fact] public void CleanUp(){
  // The texture stored under _MainTex is also expected to die with the model.
  var m=Fit();var coat=R(m,0).sharedMaterial;Object[] made={R(m,0).sharedMesh,coat,R(m,1).sharedMaterial,coat.GetTexture("_MainTex")};
  Object.Destroy(m.gameObject);Assert.All(made,o=>Assert.False(o));
 }

 [Fact] public void FailSafe(){
  // Without a head bone, the look must log the missing bone, turn itself off and leave the mesh
  // from Spawn in place.
  CharacterModel m=null;Assert.Contains("Missing Drifter bone: head",Log(()=>m=Fit("chest")));
  Assert.False(m.GetComponent<SantaLook>().enabled);Assert.Equal("meshDrifterMesh",R(m,0).sharedMesh.name);
  // A null mesh and a null default material must not turn the look off.
  m=Host.Spawn("mdlDrifter");R(m,0).sharedMesh=null;m.baseRendererInfos[1].defaultMaterial=null;Time.Frame(0);
  Assert.True(m.GetComponent<SantaLook>().enabled);
 }
}
