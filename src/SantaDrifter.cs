/*
 * A Harmony postfix on CharacterModel.OnEnable attaches a SantaLook component to any model named
 * with the "mdlDrifter" prefix or holding a direct child "meshDrifter". SantaLook checks the
 * model's renderers several times a second. On the "meshDrifter" renderer it swaps in a mesh and a
 * palette texture read from the embedded "Santa.mesh" resource, along with a cloned material. On
 * "meshBag" it swaps in a cloned material tinted red. The created objects are cached on the
 * component and destroyed with it, and any error logs and disables the component.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using RoR2;
using UnityEngine;

namespace MileTix {
 [BepInPlugin("com.miletix.santadrifter","Santa Drifter","1.0.0")]
 public sealed class SantaDrifter : BaseUnityPlugin {
  internal static ManualLogSource Log;
  void Awake(){
   Log=Logger;
   new Harmony("com.miletix.santadrifter").Patch(AccessTools.Method(typeof(CharacterModel),"OnEnable"),postfix:new HarmonyMethod(typeof(SantaDrifter),"Enabled"));
   Logger.LogInfo("Santa Drifter ready");
  }
  public static void Enabled(CharacterModel __instance){
   // The bare object test uses Unity's overloaded bool, so a destroyed model counts as false.
   if(__instance&&(__instance.name.StartsWith("mdlDrifter",StringComparison.OrdinalIgnoreCase)||__instance.transform.Find("meshDrifter")))
    if(!__instance.GetComponent<SantaLook>())__instance.gameObject.AddComponent<SantaLook>();
  }
 }

 public sealed class SantaLook : MonoBehaviour {
  CharacterModel model;
  Mesh suit;
  Material coat,sack;
  Texture2D palette;
  float next;
  void Awake(){model=GetComponent<CharacterModel>();}
  /// <summary>
  /// Resetting the timer makes the first LateUpdate after enabling apply the look immediately.
  /// </summary>
  void OnEnable(){next=0;}
  void LateUpdate(){
   if(Time.unscaledTime<next)return;
   next=Time.unscaledTime+.35f;
   try{
    if(!model||model.baseRendererInfos==null)return;
    var infos=model.baseRendererInfos;
    for(int n=0;n<infos.Length;n++){
     var r=infos[n].renderer as SkinnedMeshRenderer;
     if(!r||r.sharedMesh==null||infos[n].defaultMaterial==null)continue;
     if(r.name=="meshDrifter"){
      // Build must run first because it creates the palette that the coat material samples.
      if(!suit){suit=Build(r);coat=new Material(infos[n].defaultMaterial);coat.name="Santa velvet";coat.SetTexture("_MainTex",palette);coat.SetTextureScale("_MainTex",Vector2.one);coat.SetTextureOffset("_MainTex",Vector2.zero);if(coat.HasProperty("_Color"))coat.SetColor("_Color",Color.white);if(coat.HasProperty("_NormalStrength"))coat.SetFloat("_NormalStrength",0);if(coat.HasProperty("_EmPower"))coat.SetFloat("_EmPower",0);if(coat.HasProperty("_SpecularStrength"))coat.SetFloat("_SpecularStrength",.07f);if(coat.HasProperty("_NormalTex"))coat.SetTexture("_NormalTex",Texture2D.normalTexture);SantaDrifter.Log.LogInfo("Santa fitted to "+model.name);}
      if(r.sharedMesh!=suit)r.sharedMesh=suit;
      // Both the renderer info and the renderer itself get the material, so the swap holds on each
      // pass.
      if(infos[n].defaultMaterial!=coat){infos[n].defaultMaterial=coat;r.sharedMaterial=coat;}
     }else if(r.name=="meshBag"){
      if(!sack){sack=new Material(infos[n].defaultMaterial);if(sack.HasProperty("_Color"))sack.SetColor("_Color",new Color(1.4f,.21f,.19f,1));}
      if(infos[n].defaultMaterial!=sack){infos[n].defaultMaterial=sack;r.sharedMaterial=sack;}
     }
    }
   }catch(Exception e){SantaDrifter.Log.LogError(e);enabled=false;}
  }
  Mesh Build(SkinnedMeshRenderer r){
   var bones=r.bones;
   var bind=r.sharedMesh.bindposes;
   using(var s=new BinaryReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Santa.mesh"))){
    int size=s.ReadByte();
    palette=new Texture2D(size,1,TextureFormat.RGBA32,false);
    palette.filterMode=FilterMode.Point;
    palette.wrapMode=TextureWrapMode.Clamp;
    for(int i=0;i<size;i++)palette.SetPixel(i,0,new Color32(s.ReadByte(),s.ReadByte(),s.ReadByte(),255));
    palette.Apply();
    int used=s.ReadByte();var map=new int[used];
    for(int i=0;i<used;i++){
     string name=s.ReadString();
     int bone=Array.FindIndex(bones,x=>x&&x.name==name);
     if(bone<0||bone>=bind.Length)throw new Exception("Missing Drifter bone: "+name);
     map[i]=bone;
    }
    // The file stores a triangle count, and every triangle gets three unshared vertices, so
    // tri[i]=i.
    int verts=s.ReadInt32()*3;
    var v=new Vector3[verts];
    var u=new Vector2[verts];
    var w=new BoneWeight[verts];
    var tri=new int[verts];
    var tan=new Vector4[verts];
    for(int face=0;face<verts;face+=3){
     int bone=map[s.ReadByte()];
     // Positions are read relative to the bone, and the inverse bindpose maps them into mesh
     // space.
     Matrix4x4 inverse=bind[bone].inverse;
     // Each triangle samples the centre of one palette texel, so with size 8 and index 3 u is
     // 3.5/8=0.4375.
     Vector2 texture=new Vector2((s.ReadByte()+.5f)/size,.5f);
     for(int i=face;i<face+3;i++){
      v[i]=inverse.MultiplyPoint3x4(new Vector3(s.ReadSingle(),s.ReadSingle(),s.ReadSingle()));
      u[i]=texture;
      // Each vertex follows exactly one bone with full weight.
      w[i]=new BoneWeight{boneIndex0=bone,weight0=1};
      tri[i]=i;
     }
     Vector3 along=(v[face+1]-v[face]).normalized;
     tan[face]=tan[face+1]=tan[face+2]=new Vector4(along.x,along.y,along.z,1);
    }
    var mesh=new Mesh();
    mesh.name="North Pole Drifter";
    // The original bindposes are reused, so bone indices match the renderer's bones array.
    mesh.vertices=v;mesh.uv=u;mesh.triangles=tri;mesh.bindposes=bind;mesh.boneWeights=w;mesh.RecalculateNormals();mesh.tangents=tan;mesh.RecalculateBounds();
    return mesh;
   }
  }
  void OnDestroy(){
   if(suit)Destroy(suit);
   if(coat)Destroy(coat);
   if(sack)Destroy(sack);
   if(palette)Destroy(palette);
  }
 }
}
