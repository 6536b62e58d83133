// Stand-in for Unity's engine: messages called by name as Unity does, a frame loop (Time.Frame), no renderer.
using System.Reflection;
using N=System.Numerics;

namespace UnityEngine {
 public class Object {
  bool dead;
  public virtual string name{get;set;}
  public static implicit operator bool(Object o)=>o is not null&&!o.dead;
  internal void Call(string message)=>GetType().GetMethod(message,BindingFlags.Instance|BindingFlags.NonPublic)?.Invoke(this,null);
  /// <summary>
  /// Destruction happens at once, not at the end of the frame as in Unity. Child GameObjects stay
  /// alive, where Unity destroys the whole hierarchy.
  /// </summary>
  public static void Destroy(Object o){
   if(!o)return;o.dead=true;
   if(o is GameObject g)foreach(var c in g.parts.ToArray())Destroy(c);
   if(o is Component c1){c1.gameObject.parts.Remove(c1);c1.Call("OnDestroy");}
  }
 }
 public class GameObject : Object {
  internal List<Component> parts=new();
  public Transform transform{get;}
  public GameObject(string name){this.name=name;transform=AddComponent<Transform>();}
  public T AddComponent<T>() where T:Component,new(){
   var c=new T{gameObject=this,name=name};parts.Add(c);
   if(c is Behaviour b){Time.live.Add(b);b.Call("Awake");b.Call("OnEnable");}
   return c;
  }
  public T GetComponent<T>()=>parts.OfType<T>().FirstOrDefault();
 }
 public class Component : Object {
  public GameObject gameObject{get;internal set;}
  public Transform transform=>gameObject.transform;
  public T GetComponent<T>()=>gameObject.GetComponent<T>();
 }
 public class Transform : Component {
  readonly List<Transform> kids=new();
  /// <summary>
  /// Write-only here, and the old parent keeps this transform; in Unity the property can be read
  /// and reparenting removes it from the old parent.
  /// </summary>
  public Transform parent{set=>value.kids.Add(this);}
  public Transform Find(string n)=>kids.FirstOrDefault(k=>k&&k.name==n);
 }
 public class Behaviour : Component {
  public bool enabled{get;set{if(field!=value){field=value;Call(value?"OnEnable":"OnDisable");}}}=true;
 }
 public class MonoBehaviour : Behaviour {}
 public static class Time {
  public static float unscaledTime{get;private set;}
  internal static List<Behaviour> live=new();
  /// <summary>
  /// Only LateUpdate runs here; Unity also calls Start and Update.
  /// </summary>
  public static void Frame(float seconds){unscaledTime+=seconds;foreach(var b in live.ToArray())if(b&&b.enabled)b.Call("LateUpdate");}
 }
 public class Renderer : Component { public Material sharedMaterial; }
 public class SkinnedMeshRenderer : Renderer { public Transform[] bones;public Mesh sharedMesh; }
 public class Mesh : Object {
  public Vector3[] vertices;public Vector2[] uv;public int[] triangles;public Matrix4x4[] bindposes;public BoneWeight[] boneWeights;public Vector4[] tangents;
  /// <summary>
  /// Both do nothing, unlike Unity.
  /// </summary>
  public void RecalculateNormals(){}public void RecalculateBounds(){}
 }
 public class Material : Object {
  readonly Dictionary<string,object> set=new();
  public Material(string name)=>this.name=name;
  public Material(Material m){name=m.name;set=new(m.set);}
  public bool HasProperty(string n)=>set.ContainsKey(n);
  public void SetTexture(string n,Texture2D t)=>set[n]=t;
  public void SetTextureScale(string n,Vector2 v){}
  public void SetTextureOffset(string n,Vector2 v){}
  public void SetColor(string n,Color c)=>set[n]=c;
  public void SetFloat(string n,float f)=>set[n]=f;
  public Texture2D GetTexture(string n)=>(Texture2D)set[n];
  public Color GetColor(string n)=>(Color)set[n];
 }
 public enum TextureFormat { RGBA32 }
 public enum FilterMode { Point }
 public enum TextureWrapMode { Clamp }
 public class Texture2D : Object {
  readonly Dictionary<(int,int),Color> pixels=new();
  public FilterMode filterMode;public TextureWrapMode wrapMode;
  /// <summary>
  /// Size and format are ignored. GetPixel on a pixel that was never set throws, where Unity
  /// returns a colour.
  /// </summary>
  public Texture2D(int width,int height,TextureFormat format,bool mipChain){}
  public void SetPixel(int x,int y,Color c)=>pixels[(x,y)]=c;
  public Color GetPixel(int x,int y)=>pixels[(x,y)];
  public void Apply(){}public static readonly Texture2D normalTexture=new(1,1,TextureFormat.RGBA32,false);
 }
 public record struct Vector2(float x,float y){ public static readonly Vector2 one=new(1,1),zero=default; }
 public struct Vector3(float x,float y,float z){
  public float x=x,y=y,z=z;
  public static Vector3 operator-(Vector3 a,Vector3 b)=>new(a.x-b.x,a.y-b.y,a.z-b.z);
  public Vector3 normalized{get{var l=MathF.Sqrt(x*x+y*y+z*z);return l>1e-5f?new(x/l,y/l,z/l):default;}}
 }
 public record struct Vector4(float x,float y,float z,float w);
 public struct Matrix4x4(N.Matrix4x4 m) {
  public static Matrix4x4 Translate(Vector3 v)=>new(N.Matrix4x4.CreateTranslation(v.x,v.y,v.z));
  public Matrix4x4 inverse{get{N.Matrix4x4.Invert(m,out var i);return new(i);}}
  public Vector3 MultiplyPoint3x4(Vector3 p){var r=N.Vector3.Transform(new(p.x,p.y,p.z),m);return new(r.X,r.Y,r.Z);}
 }
 public struct BoneWeight { public int boneIndex0;public float weight0; }
 public record struct Color(float r,float g,float b,float a){ public static readonly Color white=new(1,1,1,1); }
 public record struct Color32(byte r,byte g,byte b,byte a){ public static implicit operator Color(Color32 c)=>new(c.r/255f,c.g/255f,c.b/255f,c.a/255f); }
}
