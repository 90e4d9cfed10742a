// Stand-in for the legacy Standard Assets image effect Vignetting: a Behaviour that only holds enabled.
public class Vignetting : UnityEngine.MonoBehaviour
{
}
