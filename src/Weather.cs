using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Blends fog colour and far clip distance from the nearest weather nodes, weighting each node's
/// region by closeness to the player.
/// </summary>
public class Weather : MonoBehaviour
{
    [System.Serializable]
    public class WeatherState
    {
        // fog and clipping distance values over time

        public AnimationCurve fogHue;
        public AnimationCurve fogSaturation;
        public AnimationCurve fogValue;
        public AnimationCurve fogDistance;
    }

    public static Color FogColor { get; private set; }
    public static float ClipDistance { get; private set; }


    private static Weather instance;


    // weather configurations
    public WeatherState[] regionWeatherStates;

    // curr weights
    private List<float> regionWeights;

    // local cache in case of loss of signal
    private float lastHue = 0f;

    // list of current weather emitting nodes
    private List<WeatherNode> nodes = new List<WeatherNode> ();

    // publics

    public static void AddNode(WeatherNode node)
    {
        // Needs a live instance, so nodes must start after Weather has awoken.
        instance.nodes.Add(node);
    }
    
    public static void RemoveNode(WeatherNode node)
    {
        // Guarded because Weather may already be destroyed when nodes are torn down.
        if (instance != null) instance.nodes.Remove(node);    
    }

    public static float GetRegionWeight(int region)
    {
        // Region must index regionWeatherStates; weights are normalized, so they sum to 1 whenever
        // any node contributes.
        Assert.Condition(region >= 0 && region < instance.regionWeights.Count, "invalid region number");
        return instance.regionWeights[region];
    }

    void Awake( )
    {
        // set the instance
        instance = this;

        // initialize the world weight registry
        regionWeights = new List<float>( );
        for (int i = 0; i < regionWeatherStates.Length; i++)
        {
            regionWeights.Add(0);
        }
    }

	void OnDestroy()
	{
		instance = null;
	}
    
    float Square( float n )
    {
        return n * n;
    }
    
	void LateUpdate()
	{
        if (nodes.Count == 0 || regionWeatherStates.Length == 0)
            return;

        // sort nodes by distance from player

        Vector3 playerPosition = Player.Get().transform.position;

        nodes.Sort( delegate( WeatherNode a, WeatherNode b ) {
            float aDist = ( playerPosition - a.transform.position ).sqrMagnitude;
            float bDist = ( playerPosition - b.transform.position ).sqrMagnitude;
            return aDist < bDist ? -1 : aDist > bDist ? 1 : 0;
        } );

        // Only the nearest eight nodes take part.
        int maxNodes = nodes.Count < 8 ? nodes.Count : 8;

        // the distance from the player to the last node to be accounted 
        float playerLastDistance = ( playerPosition - nodes[ maxNodes-1 ].transform.position ).magnitude;

        // calculate weight influences of weather types
        for (int r = 0; r < regionWeatherStates.Length; r++)
        {
            regionWeights[r] = 0f;
        }

        for (int i = 0; i < maxNodes; i++)
        {
            WeatherNode node = nodes[i];
            float dist = (playerPosition - node.transform.position).magnitude;

            // avoid infinite influence
            dist = Mathf.Max(0.1f, dist);

            // Weight falls to zero at the farthest counted node, so regions blend in smoothly as
            // nodes enter the set. E.g. last at 100, node at 10: ((100-10)/(100*10))^2 = 0.0081.
            float weight = Square((playerLastDistance - dist) / (playerLastDistance * dist));

            // A node region outside regionWeatherStates throws here.
            regionWeights[nodes[i].region] += weight;
        }

        float sum = 0f;
        for (int r = 0; r < regionWeights.Count; r++)
        {
            sum += regionWeights[r];
        }

        // normalize the region influences; when every counted node is as far as the last one
        // (or there is only one), each gets an equal share
        if (sum > 0)
        {
            for (int r = 0; r < regionWeights.Count; r++)
            {
                regionWeights[r] /= sum;
            }
        }
        else
        {
            for (int i = 0; i < maxNodes; i++)
                regionWeights[nodes[i].region] += 1f / maxNodes;
        }

        float now = DayNightCycle.CurrentTime;

        // weatherSum is the weighted sum of weather influences
        Vector2 hueSum = Vector2.zero;
        float satSum = 0f;
        float valSum = 0f;
        // Value and distance are averaged in log space, giving a geometric blend of multiplicative
        // quantities.
        float logDistSum = 0f;

        // set drawDistance to 10km in studio mode
        
        float drawDistance = Settings.Get("DrawDistance").Value * (3000f - 320f) + 320f;
        if (SceneManager.Instance.CurrentScene == SceneManager.Scene.Studio)
            drawDistance = 10000f;

        for (int i = 0; i < regionWeights.Count; i++)
        {
            WeatherState state = regionWeatherStates[i];
            float weight = regionWeights[i];
            // Hues are averaged as unit vectors so values wrapping around the circle blend instead
            // of cancelling.
            hueSum    += weight * new Vector2(Mathf.Cos(state.fogHue.Evaluate(now)), Mathf.Sin(state.fogHue.Evaluate(now)));
            satSum    += weight * state.fogSaturation.Evaluate(now);
            // Curve values must stay above zero; Log of zero gives negative infinity.
            valSum    += weight * Mathf.Log( state.fogValue.Evaluate(now) );
            logDistSum += weight * Mathf.Log(Mathf.Min(drawDistance, state.fogDistance.Evaluate(now)));
        }

        // Opposite hues can cancel to zero, in which case the previous hue is kept.
        if (hueSum != Vector2.zero)
            lastHue = Mathf.Atan2(hueSum.y, hueSum.x);
        Color bg = HsvToColor(lastHue / (2 * Mathf.PI), satSum, Mathf.Exp(valSum));
        Camera.main.backgroundColor = bg;
        FogColor = bg;
        
        // Scales the log distance by the fade amount, pulling the clip plane in while the player
        // is faded; zero fade leaves the exponent at 30%.
        ClipDistance = Mathf.Exp(logDistSum * (Player.GetFadeAmount() * 0.7f + 0.3f));
        Camera.main.farClipPlane = ClipDistance;
        Hud.HudCamera.farClipPlane = ClipDistance;

        // Remove Unity fog and instead use the background color to fake fog
        RenderSettings.fogColor = new Color(1,0,1);
        RenderSettings.fogMode = FogMode.ExponentialSquared;
        RenderSettings.fogDensity = 1;
    }

    /// <summary>
    /// The hue argument is in turns and taken modulo 1, so the negative half of Atan2's range wraps
    /// onto the colour wheel.
    /// </summary>
    Color HsvToColor(float h, float s, float v)
    {
        h = Mathf.Repeat(h, 1f);
        float chroma = v * s;
        float sector = h * 6f;
        float x = chroma * (1 - Mathf.Abs(Mathf.Repeat(sector, 2f) - 1));
        Color ret;
        
        if (sector < 1f) ret = new Color(chroma, x, 0);
        else if (sector < 2f) ret = new Color(x, chroma, 0);
        else if (sector < 3f) ret = new Color(0, chroma, x);
        else if (sector < 4f) ret = new Color(0, x, chroma);
        else if (sector < 5f) ret = new Color(x, 0, chroma);
        else /* sector < 6f */ ret = new Color(chroma, 0, x);

        return ret + new Color(v - chroma, v - chroma, v - chroma);
    }
}
