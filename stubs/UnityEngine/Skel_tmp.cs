namespace UnityEngine {
public class ParticleSystem : Component {}
public class Collision {}
public class Animation : Behaviour {}
public class Rigidbody : Component {}
public class TrailRenderer : Renderer {}
public class LineRenderer : Renderer {}
public class Animator : Behaviour {}
}
namespace UnityEngine.UI { public class Image : Graphic {} }
