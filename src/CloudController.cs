/*
 * Places 20 randomly sized generated cloud meshes in a square reaching 100 units each way from
 * this transform. Each frame it drifts them along x, and when one passes the far edge it destroys
 * that cloud and builds a replacement at the opposite edge. Each cloud gets its own material whose
 * colour is Color darkened in proportion to the cloud's size and to Color's grayscale. The Color
 * and IsVisible setters repaint every cloud.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Sky;
using UnityEngine;

public class CloudController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Number of clouds built in Awake. The replacements in Update rebuild one cloud for each
    /// removed one.
    /// </summary>
    private const int MaxClouds = 20;
    private const int SkySize = 100;
    private const int MinCloudSize = 10;
    private const int MaxCloudSize = 30;

    private Transform _cloudsContainer;

    private CloudGenerator _generator;

    public GameObject CloudPrefab;

    private bool _isVisible;
    private bool _isActive;
    
    private readonly List<CloudInfo> _clouds = new List<CloudInfo>(MaxClouds);

    private struct CloudInfo
    {
        public GameObject Cloud;

        public float Size;
    }

    private Color _color = Color.white;

    /// <summary>
    /// _isActive is set before activation because activating runs OnEnable, whose Color assignment
    /// repaints only when _isActive is true.
    /// </summary>
    public void SetActive(bool state)
    {
        _isActive = state;
        gameObject.SetActive(state);
    }

    private void Awake()
    {
        _cloudsContainer = transform;
        _generator = new CloudGenerator();
        _isVisible = true;

        InitClouds();
    }

    private void OnEnable()
    {
        //update visibility each level change
        Color = Color;
    }

    private void InitClouds()
    {
        for (int i = 0; i < MaxClouds; i++)
        {
            BuildCloud();
        }
    }

    private void BuildCloud()
    {
        BuildCloud(new Vector2(NGUITools.RandomRange(-SkySize, SkySize), NGUITools.RandomRange(-SkySize, SkySize)));
    }

    /// <summary>
    /// Throws for positions outside ±SkySize. A generated cloud with no vertices adds nothing, and
    /// meshData is disposed in both cases.
    /// </summary>
    private void BuildCloud(Vector2 position)
    {
        if (position.x > SkySize || position.x < -SkySize || position.y > SkySize || position.y < -SkySize)
        {
            throw new ArgumentOutOfRangeException("position", "Position out of the sky");
        }

        var size = NGUITools.RandomRange(MinCloudSize, MaxCloudSize);

        var cloudData = _generator.GenerateCloud(size, 0.5f);
        var meshData = _generator.RenderCloud(cloudData);

        if (meshData.vertices.Count > 0)
        {
            Mesh newMesh = meshData.ToMesh(null);

            var cloud = Instantiate(CloudPrefab) as GameObject;

            cloud.GetComponent<MeshFilter>().sharedMesh = newMesh;

            // Maps size 10 to 0 and size 30 to 1, so size 20 gives 0.5. This value is stored as
            // CloudInfo.Size and drives the darkening.
            var shade = (size - MinCloudSize) / 20f;
            
            var cloudColor = GetCloudColor(shade);

            var rend = cloud.GetComponent<Renderer>();
            // A copied material lets each cloud carry its own tint without changing the prefab's
            // material.
            var mat = new Material(rend.sharedMaterial);

            mat.color = cloudColor;

            rend.material = mat;

            cloud.transform.parent = _cloudsContainer;
            // The sky's 2D position maps to local x and z, with a random height from 0 to 10.
            cloud.transform.localPosition = new Vector3(position.x, UnityEngine.Random.value*10, position.y);

            cloud.layer = this.gameObject.layer;

            _clouds.Add(new CloudInfo()
            {
                Cloud = cloud,
                Size = shade
            });
        }
        MeshData.Dispose(meshData);
    }

    private Color GetCloudColor(CloudInfo cloud)
    {
        return GetCloudColor(cloud.Size);
    }

    /// <summary>
    /// Subtracts up to 0.15 per channel, scaled by Color's grayscale and then by the shade. For
    /// white with shade 0.5 each channel becomes 0.925. Hidden clouds use plain Color.
    /// </summary>
    private Color GetCloudColor(float size)
    {
        return IsVisible
            ? Color.Lerp(Color, Color - new Color(Mathf.Lerp(0f, 0.15f, Color.grayscale), Mathf.Lerp(0f, 0.15f, Color.grayscale), Mathf.Lerp(0f, 0.15f, Color.grayscale), 0f), size)
            : Color;
    }

    private void Update()
    {
        for (int i = 0; i < _clouds.Count; i++)
        {
            var cloud = _clouds[i].Cloud;

            // Moves 0.5 units per second along the cloud's own x axis. The removal test reads
            // localPosition.x.
            cloud.transform.Translate(0.5f * Time.deltaTime, 0, 0);

            if (cloud.transform.localPosition.x > SkySize)
            {
                _clouds.RemoveAt(i);

                Destroy(cloud.GetComponent<MeshFilter>().sharedMesh);
                Destroy(cloud.GetComponent<Renderer>().sharedMaterial);
                Destroy(cloud);
                // The replacement starts at the -SkySize edge with a random z.
                BuildCloud(new Vector2(-SkySize, NGUITools.RandomRange(-SkySize, SkySize)));

            }
        }
    }

    /// <summary>
    /// Stores the colour always but repaints only while active. OnEnable reassigns it so the stored
    /// colour is applied when the object is activated.
    /// </summary>
    public Color Color
    {
        get { return _color; }
        set
        {
            _color = value;
            if(!_isActive)
                return;

            for (int i = 0; i < _clouds.Count; i++)
            {
                _clouds[i].Cloud.GetComponent<Renderer>().material.color = GetCloudColor(_clouds[i]);
            }
        }
    }

    /// <summary>
    /// Repaints every cloud regardless of _isActive.
    /// </summary>
    public bool IsVisible
    {
        get { return _isVisible; }
        set
        {
            _isVisible = value;
            for (int i = 0; i < _clouds.Count; i++)
            {
                _clouds[i].Cloud.GetComponent<Renderer>().material.color = GetCloudColor(_clouds[i]);
            }
        }
    }
}
