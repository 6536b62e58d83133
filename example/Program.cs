// The start: does the loader's and the game's part. Bone i's bindpose moves by -(i+1).
using MileTix;
using RoR2;
using UnityEngine;
using Object=UnityEngine.Object;

// Creates the manager object; in the stub, AddComponent runs the new component's Awake and
// OnEnable straight away.
Host.Load();
// The first command-line argument names the model and defaults to mdlDrifter; any further
// arguments replace the default chest and head bones, in the order given.
var model=Host.Spawn(args.FirstOrDefault()??"mdlDrifter",args.Skip(1).ToArray());
// Three frames of 0.2 s move unscaledTime to 0.6 and give each live, enabled behaviour three
// LateUpdate calls.
for(int i=0;i<3;i++)Time.Frame(.2f);
// The renderers are read after the frames, so they show whatever mesh and materials they hold at
// that point.
var r=model.baseRendererInfos.Select(i=>(SkinnedMeshRenderer)i.renderer).ToArray();
Object[] made={r[0].sharedMesh,r[0].sharedMaterial,r[1].sharedMaterial};
foreach(var x in r)Console.WriteLine($"{x.name}: {x.sharedMesh.name}, {x.sharedMesh.vertices.Length} vertices; {x.sharedMaterial.name} {x.sharedMaterial.GetColor("_Color")}");
Object.Destroy(model.gameObject);
// Each Object converts to false once it has been destroyed, so this prints a count from 0 to 3.
Console.WriteLine("after destroy, still there: "+made.Count(o=>o));

public static class Host {
 static readonly string[] Bones={"chest","head"};
 public static void Load()=>new GameObject("BepInEx_Manager").AddComponent<SantaDrifter>();
 public static CharacterModel Spawn(string name,params string[] bones){
  // The bones are separate root objects, not children of the model, and both renderers share this
  // one array.
  var go=new GameObject(name);var skeleton=(bones.Length>0?bones:Bones).Select(n=>new GameObject(n).transform).ToArray();
  CharacterModel.RendererInfo Part(string part){
   var r=new GameObject(part).AddComponent<SkinnedMeshRenderer>();r.transform.parent=go.transform;r.bones=skeleton;
   // Each mesh has three zero vertices and one bindpose per bone. With bones ("head","chest"),
   // chest is index 1 and is translated by (0,-2,0).
   r.sharedMesh=new Mesh{name=part+"Mesh",vertices=new Vector3[3],bindposes=skeleton.Select((_,i)=>Matrix4x4.Translate(new(0,-i-1,0))).ToArray()};
   // The same material goes into sharedMaterial and defaultMaterial, so the two start out
   // identical.
   var m=r.sharedMaterial=new Material("mat"+part);m.SetColor("_Color",Color.white);
   return new(){renderer=r,defaultMaterial=m};
  }
  // The body is index 0 and the bag is index 1; the code below relies on that order.
  var infos=new[]{Part("meshDrifter"),Part("meshBag")};
  // The stub runs OnEnable inside AddComponent, while baseRendererInfos is still null; the infos
  // are assigned only after that.
  var model=go.AddComponent<CharacterModel>();model.baseRendererInfos=infos;return model;
 }
}
