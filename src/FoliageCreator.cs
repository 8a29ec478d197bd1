/*
 * Builds one combined foliage mesh for a 256 by 256 tile grid. Crop tiles become quads whose four
 * vertices share the tile position and carry size and atlas data in their normals and UV channels,
 * while hay and straw mound tiles copy the vertices of the HayStrawMound mesh. Update runs on the
 * main thread and waits until visibility_updated is true and update_timer has passed
 * FC.foliagecreator_update_timer; it then uploads the lists the worker filled into submeshes with
 * matching materials, clears visible and starts GenerateVisibility on a new thread. The worker
 * culls tiles against a triangle in front of the camera and against view distance, then rebuilds
 * the vertex, normal, UV and three triangle lists from scratch. visibility_updated is the
 * handshake: Update clears it before starting a worker, and the worker sets it only after the
 * lists are complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System;

public class FoliageCreator : MonoBehaviour
{

    // Used for debug: stores the scanned tile bounds (min/max x and min/max y)
    public Vector2 debug1;
    public Vector2 debug2;

    //Weather or not this thread is stopped (when not at the same position or change in tiles)
    public bool stop_update = false;
    //Reference to FieldController Script
    public FieldController FC;
    //Transparent foliage Material
    public Material trans_mat;
    //Opaque foliage Material
    public Material op_mat;
    //Mound Material
    public Material mound_mat;
    //Transparent foliage Dead Material
    public Material trans_dead_mat;
    //Opaque foliage Dead Material
    public Material op_dead_mat;

    //Time which is fed through wind shader
    private float time_sin;
    //Keeps track of the playable area that is loaded
    public Vector2 tile_offset;
    //Stores the view distance
    public float view_distance;
    //Stores the view distance power
    public float distance_power;
    //Stores the transparent to opaque distance to decide which faces to relate to which submesh
    public float trans_dist;

    //Camera information
    private Camera camera;
    /// <summary>
    /// Camera x and z, taken on the main thread just before each worker starts, so the worker culls
    /// against a fixed snapshot instead of the live transform.
    /// </summary>
    private Vector2 camera_pos;
    /// <summary>
    /// Used only to pull the apex of the culling triangle back 5 units behind the camera in the xz
    /// plane.
    /// </summary>
    private Vector3 cam_fwd;
    public float camera_height;
    private RaycastHit hit;
    private float res_x;
    private float res_y;
    /// <summary>
    /// World points at the left and right screen edges, 80% of the way up the screen and
    /// view_distance in front of the camera; together with the pulled-back camera point they form
    /// the culling triangle.
    /// </summary>
    private Vector3 left_edge;
    private Vector3 right_edge;
    private Vector3 screen_pos;

    //Stores data for the mound mesh
    public Mesh HayStrawMound;
    /// <summary>
    /// Copy of the mound vertices made once in Start; GenerateVisibility transforms it per tile,
    /// and the triangles, normals and UVs below are appended per tile with triangle indices shifted
    /// by that tile's first vertex index.
    /// </summary>
    private Vector3[] HayStrawMound_verts;
    private Vector3[] HayStrawMound_verts_positioned;
    private Vector3[] HayStrawMound_normals;
    private Vector2[] HayStrawMound_uvs;
    private int[] HayStrawMound_tris;

    //Stores data for the foliage mesh
    private Vector3[] quad_verts = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    /// <summary>
    /// Corners 0 and 1 are the bottom pair and 2 and 3 the top pair, as in the UV tables, so this
    /// gives the two triangles (0,2,3) and (0,3,1); each entry is offset by the tile's first vertex
    /// index when it is added to tris or tris_far.
    /// </summary>
    private int[] quad_tris = { 0, 2, 3, 0, 3, 1 };
    //UV maps for planted soybeans
    private Vector2[] soybeans1_uv = { new Vector2(0.003f, 0.547f), new Vector2(0.09f, 0.547f), new Vector2(0.003f, 0.742f), new Vector2(0.09f, 0.742f) };
    /// <summary>
    /// Every UV table lists its corners as bottom-left, bottom-right, top-left, top-right; each
    /// flipped table swaps the two x values to mirror the same atlas region, and random_bool[x, y,
    /// 1] picks one of the two per tile.
    /// </summary>
    private Vector2[] soybeans1_flipped_uv = { new Vector2(0.09f, 0.547f), new Vector2(0.003f, 0.547f), new Vector2(0.09f, 0.742f), new Vector2(0.003f, 0.742f) };
    //UV maps for growing soybeans
    private Vector2[] soybeans2_uv = { new Vector2(0.274f, 0.511f), new Vector2(0.456f, 0.511f), new Vector2(0.274f, 0.995f), new Vector2(0.456f, 0.995f) };
    private Vector2[] soybeans2_flipped_uv = { new Vector2(0.456f, 0.511f), new Vector2(0.274f, 0.511f), new Vector2(0.456f, 0.995f), new Vector2(0.274f, 0.995f) };
    //UV maps for mature soybeans
    private Vector2[] soybeans3_uv = { new Vector2(0.462f, 0.5f), new Vector2(0.542f, 0.5f), new Vector2(0.462f, 0.995f), new Vector2(0.542f, 0.995f) };
    private Vector2[] soybeans3_flipped_uv = { new Vector2(0.542f, 0.5f), new Vector2(0.462f, 0.5f), new Vector2(0.542f, 0.995f), new Vector2(0.462f, 0.995f) };
    //UV maps for Corn 1
    private Vector2[] corn1_uv = {new Vector2(0.803f, 0.498f), new Vector2(0.9155f, 0.498f), new Vector2(0.803f, 0.732f), new Vector2(0.9155f, 0.732f)};
    private Vector2[] corn1_flipped_uv = {new Vector2(0.9155f, 0.498f), new Vector2(0.803f, 0.498f), new Vector2(0.9155f, 0.732f), new Vector2(0.803f, 0.732f) };
    //UV maps for Corn 2
    private Vector2[] corn2_uv = {new Vector2(0.0009f, 0.7871f), new Vector2(0.0937f, 0.7871f), new Vector2(0.0009f, 0.992f), new Vector2(0.0937f, 0.992f)};
    private Vector2[] corn2_flipped_uv = {new Vector2(0.0937f, 0.7871f), new Vector2(0.0009f, 0.7871f), new Vector2(0.0937f, 0.992f), new Vector2(0.0009f, 0.992f) };
    //UV maps for Corn 3
    private Vector2[] corn3_uv = {new Vector2(0.09375f, 0.528f), new Vector2(0.2099f, 0.528f), new Vector2(0.09375f, 0.998f), new Vector2(0.2099f, 0.998f)};
    private Vector2[] corn3_flipped_uv = {new Vector2(0.2099f, 0.528f), new Vector2(0.09375f, 0.528f), new Vector2(0.2099f, 0.998f), new Vector2(0.09375f, 0.998f) };
    //UV maps for Corn 4
    private Vector2[] corn4_uv = {new Vector2(0.2099f, 0.5615f), new Vector2(0.2695f, 0.5615f), new Vector2(0.2099f, 0.998f), new Vector2(0.2695f, 0.998f)};
    private Vector2[] corn4_flipped_uv = {new Vector2(0.2695f, 0.5615f), new Vector2(0.2099f, 0.5615f), new Vector2(0.2695f, 0.998f), new Vector2(0.2099f, 0.998f) };
    //UV maps for Wheat 1st Stage | Barley 1st Stage
    private Vector2[] wheat_barley1_uv = { new Vector2(0.803f, 0.742f), new Vector2(0.997f, 0.742f), new Vector2(0.803f, 0.9883f), new Vector2(0.9971f, 0.988f) };
    private Vector2[] wheat_barley1_flipped_uv = { new Vector2(0.9971f, 0.742f), new Vector2(0.803f, 0.742f), new Vector2(0.9971f, 0.9883f), new Vector2(0.803f, 0.988f) };
    //UV maps for Wheat 2nd Stage | Barley 2nd Stage
    private Vector2[] wheat2_uv = { new Vector2(0f, 0.0644f), new Vector2(0.2387f, 0.0644f), new Vector2(0f, 0.5137f), new Vector2(0.2387f, 0.5137f) };
    private Vector2[] wheat2_flipped_uv = {new Vector2(0.2387f, 0.0644f), new Vector2(0f, 0.0644f), new Vector2(0.2387f, 0.5137f), new Vector2(0f, 0.5137f) };
    //UV maps for Wheat 3rd Stage
    private Vector2[] wheat3_uv = { new Vector2(0.2505f, 0.0127f), new Vector2(0.497f, 0.0127f), new Vector2(0.2505f, 0.498f), new Vector2(0.497f, 0.498f) };
    private Vector2[] wheat3_flipped_uv = { new Vector2(0.497f, 0.0127f), new Vector2(0.2505f, 0.0127f), new Vector2(0.497f, 0.498f), new Vector2(0.2505f, 0.498f) };
    //UV maps for Barley 3rd Stage
    private Vector2[] barley3_uv = { new Vector2(0.501f, 0f), new Vector2(0.747f, 0f), new Vector2(0.501f, 0.474f), new Vector2(0.747f, 0.474f) };
    private Vector2[] barley3_flipped_uv = { new Vector2(0.747f, 0f), new Vector2(0.501f, 0f), new Vector2(0.747f, 0.474f), new Vector2(0.501f, 0.474f) };
    //UV maps for grass height = 1
    private Vector2[] grass1_uv = { new Vector2(0.917f, 0.596f), new Vector2(0.999f, 0.596f), new Vector2(0.917f, 0.732f), new Vector2(0.999f, 0.732f) };
    private Vector2[] grass1_flipped_uv = { new Vector2(0.999f, 0.596f), new Vector2(0.917f, 0.596f), new Vector2(0.999f, 0.732f), new Vector2(0.917f, 0.732f) };
    /// <summary>
    /// Used only by the grass branch for stage 2 and above; its values match grass1_uv, so those
    /// stages show the same atlas region as stage 1.
    /// </summary>
    private Vector2[] grass1_long_uv = { new Vector2(0.917f, 0.596f), new Vector2(0.999f, 0.596f), new Vector2(0.917f, 0.732f), new Vector2(0.999f, 0.732f) };
    private Vector2[] grass1_long_flipped_uv = { new Vector2(0.999f, 0.596f), new Vector2(0.917f, 0.596f), new Vector2(0.999f, 0.732f), new Vector2(0.917f, 0.732f) };
    //UV maps for grass height >= 2
    private Vector2[] grass2_uv = { new Vector2(0.548f, 0.494f), new Vector2(0.7978f, 0.494f), new Vector2(0.548f, 0.994f), new Vector2(0.7978f, 0.994f) };
    private Vector2[] grass2_flipped_uv = { new Vector2(0.7978f, 0.494f), new Vector2(0.548f, 0.494f), new Vector2(0.7978f, 0.994f), new Vector2(0.548f, 0.994f) };
    //UV maps for Hay 2
    private Vector2[] hay2_uv = { new Vector2(0.752f, 0.0127f), new Vector2(0.997f, 0.0127f), new Vector2(0.752f, 0.406f), new Vector2(0.997f, 0.406f) };
    private Vector2[] hay2_flipped_uv = { new Vector2(0.997f, 0.0127f), new Vector2(0.752f, 0.0127f), new Vector2(0.997f, 0.406f), new Vector2(0.752f, 0.406f) };

    //All UV2 maps for each type of quad to transform width and height of the face
    private Vector2[] soybeans1_uv2 = { new Vector2(-0.25f, 0.0f), new Vector2(0.25f, 0.0f), new Vector2(-0.25f, 0.5f), new Vector2(0.25f, 0.5f) };
    /// <summary>
    /// The *_uv2 tables feed vertex normals, not UVs: x is the corner's signed half-width (for
    /// example ±0.5 here) and y its height, which GenerateVisibility multiplies by growth_data[x,
    /// y, 2] / 1000, with corn stages 1 and 2 first dividing that value by 0.45 or 0.75.
    /// </summary>
    private Vector2[] soybeans2_uv2 = { new Vector2(-0.5f, 0.0f), new Vector2(0.5f, 0.0f), new Vector2(-0.5f, 1.35f), new Vector2(0.5f, 1.35f) };
    private Vector2[] soybeans3_uv2 = { new Vector2(-0.44f, 0.0f), new Vector2(0.44f, 0.0f), new Vector2(-0.44f, 1.35f), new Vector2(0.44f, 1.35f) };
    private Vector2[] corn1_uv2 = {new Vector2(-0.25f, 0f), new Vector2(0.25f, 0f), new Vector2(-0.25f, 0.5f), new Vector2(0.25f, 0.5f) };
    private Vector2[] corn2_uv2 = {new Vector2(-0.685f, 0f), new Vector2(0.685f, 0f), new Vector2(-0.685f, 1.5f), new Vector2(0.685f, 1.5f) };
    private Vector2[] corn3_uv2 = {new Vector2(-0.6185f, 0f), new Vector2(0.6185f, 0f), new Vector2(-0.6185f, 2.5f), new Vector2(0.6185f, 2.5f)};
    private Vector2[] corn4_uv2 = {new Vector2(-0.366f, 0f), new Vector2(0.366f, 0f), new Vector2(-0.366f, 2.5f), new Vector2(0.366f, 2.5f)};
    private Vector2[] wheat_barley1_uv2 = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(-0.5f, 1f), new Vector2(0.5f, 1f) };
    private Vector2[] wheat2_uv2 = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(-0.5f, 1f), new Vector2(0.5f, 1f) };
    private Vector2[] wheat3_uv2 = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(-0.5f, 1f), new Vector2(0.5f, 1f) };
    private Vector2[] hay2_uv2 = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(-0.5f, 1f), new Vector2(0.5f, 1f) };
    private Vector2[] grass1_uv2 = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(-0.5f, 1f), new Vector2(0.5f, 1f) };
    private Vector2[] grass2_uv2 = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(-0.5f, 1f), new Vector2(0.5f, 1f) };

    //Values from each tile marking their distance from the player
    private uint[,] distance_values = new uint[256, 256];
    /// <summary>
    /// Per-tile random flags fixed in Start, so a tile keeps its look across rebuilds: index 1 is a
    /// coin flip that chooses between two UV tables or two mound orientations, and index 0 holds a
    /// chance that falls off with distance from index (0, 0).
    /// </summary>
    private bool[,,] random_bool = new bool[256, 256, 2];

    //All lists used for mesh creation
    private List<Vector3> verts = new List<Vector3>();
    /// <summary>
    /// verts, normals, uvs and uv2s grow together with one entry per vertex, so their counts match
    /// when Update uploads them; the worker fills them and Update reads them only after
    /// visibility_updated turns true.
    /// </summary>
    private List<Vector3> normals = new List<Vector3>();
    private List<Vector2> uvs = new List<Vector2>();
    private List<Vector2> uv2s = new List<Vector2>();
    /// <summary>
    /// These three index lists become the submeshes: tris holds quads nearer than trans_dist,
    /// tris_far holds the remaining quads and tris_mounds holds mound geometry.
    /// </summary>
    private List<int> tris_far = new List<int>();
    private List<int> tris = new List<int>();
    private List<int> tris_mounds = new List<int>();

    //Default Start
    void Start()
    {
        // mr is looked up here, so a MeshRenderer assigned to the field beforehand is replaced by
        // the one on this GameObject; mf is not looked up, and Update uses it without a null
        // check.
        mr = gameObject.GetComponent<MeshRenderer>();
        //Gets the main camera
        camera = Camera.main;
        //Grabs camera position
        camera_pos = new Vector2(camera.transform.position.x, camera.transform.position.z);
        //Grabs camera direction
        cam_fwd = camera.transform.forward;
        //Calculates boundary corners of camera for frustum culling
        res_x = Screen.width * 1.2f;
        res_y = Screen.height * 1.2f;
        // These first edge points use view_distance as it stands before FC.foliage_view_distance
        // is copied in at the end of Start; Update recomputes them from the copied value at every
        // rebuild.
        left_edge = camera.ScreenToWorldPoint(new Vector3(0f, Screen.height * 0.8f, view_distance));
        right_edge = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.8f, view_distance));

        //Sets up allowing very rare foliage to appear
        for (int x = 0; x < 256; x++)
        {
            for (int y = 0; y < 256; y++)
            {
                // Tiles with both indices up to 50 are always true. Elsewhere, with d the index
                // distance from (0,0), a value is drawn in [0, |d^1.03 - d + 0.01| - 1] and must
                // be at most 1. For d = 100 the upper end is about 13.8, so roughly 7% of such
                // tiles pass; for d = 50 it is about 5.2, so about 19% pass. While the upper end
                // is below 1, the test always passes.
                random_bool[x, y, 0] = x <= 50 && y <= 50 || (UnityEngine.Random.RandomRange(0f, Mathf.Abs(Mathf.Pow(Vector2.Distance(Vector2.zero, new Vector2(x, y)), 1.03f) - Vector2.Distance(Vector2.zero, new Vector2(x, y)) + 0.01f) - 1f) <= 1d);
                // Even coin flip per tile, drawn once here so a tile's mirrored or unmirrored look
                // and its mound orientation stay stable between rebuilds.
                random_bool[x, y, 1] = UnityEngine.Random.value > 0.5f;
            }
        }
        //Copy Mound mesh vertices
        
        HayStrawMound_verts = new Vector3[HayStrawMound.vertexCount];

        // The vertex copy, triangles, normals and UVs are taken once here, so later changes to
        // HayStrawMound's geometry are not seen by GenerateVisibility.
        for (int v = 0; v < HayStrawMound.vertexCount; v++)
        {
            HayStrawMound_verts[v] = HayStrawMound.vertices[v];
        }
        HayStrawMound_verts_positioned = new Vector3[HayStrawMound.vertexCount];
        HayStrawMound_tris = HayStrawMound.triangles;
        HayStrawMound_normals = HayStrawMound.normals;
        HayStrawMound_uvs = HayStrawMound.uv;
        

        //Sets a mesh for foliage
        view_distance = FC.foliage_view_distance;
        // One Mesh object is reused: each rebuild clears and refills it instead of creating a new
        // one.
        foliage_mesh = new Mesh();
        // Starting with the flag set lets the first Update that passes the timer upload the
        // still-empty lists, which hides the renderer, and then launch the first worker.
        visibility_updated = true;
        // A random start in [0, 0.1) makes the first rebuild arrive up to 0.1 seconds sooner than
        // a zero start would.
        update_timer = UnityEngine.Random.Range(0f, 0.1f);
    }

    //Reference to the mesh renderer
    public MeshRenderer mr;
    //Reference to the mesh filter
    public MeshFilter mf;
    // Stores mesh information
    private Mesh foliage_mesh;
    //Stores which tiles are visible
    private bool[,] visible = new bool[256, 256];

    //Default Update
    void Update()
    {
        //Update camera
        camera = Camera.main;
        //Update overall time for shader
        time_sin += Time.deltaTime;
        // time_sin counts seconds and wraps to zero once it passes 37.9, so the shader input stays
        // between 0 and 37.9 plus one frame's deltaTime.
        if (time_sin > 37.9f)
        {
            time_sin = 0f;
        }

        // Only the material set in use, chosen by FC.LC.is_dead, receives the new time; the other
        // set keeps its last value until the state switches.
        if (!FC.LC.is_dead)
        {
            trans_mat.SetFloat("_TimeSin", time_sin);
            op_mat.SetFloat("_TimeSin", time_sin);
        }
        else
        {
            trans_dead_mat.SetFloat("_TimeSin", time_sin);
            op_dead_mat.SetFloat("_TimeSin", time_sin);
        }
        //Stops from updating while tiles are moving
        if (stop_update == true)
        {
            mr.enabled = false;
            clear_capacity_timer += Time.deltaTime;
            // clear_capacity_timer advances only while stopped and is reset by any Update that
            // gets past this block, so the lists are released after ten seconds of continuous
            // stop. Releasing sets every capacity to 0, which drops verts.Capacity below 10, so
            // the branch below reserves capacity again once updating resumes.
            if (clear_capacity_timer >= 10f && verts.Capacity > 10)
            {
                SetupArrayCapacities(true);
            }
            // Returning here also skips the rebuild, so no new worker starts while stopped; a
            // worker already running is not stopped by this.
            return;
        }
        else if (verts.Capacity < 10)
        {
            // Reserves list capacity sized from view_distance; after a release the capacity is 0,
            // so this runs on the first frame that is not stopped.
            SetupArrayCapacities(false);
        }
        clear_capacity_timer = 0f;
        //Test timer for ticks
        if (test_timer > 1f)
        {
            // test_timer cycles from 0 to just over 1 second; nothing else in this class reads it.
            test_timer = 0f;
        }
        else
        {
            test_timer += Time.deltaTime;
        }
        update_timer += Time.deltaTime;
        // Rebuild gate: visibility_updated is true only before the first worker or after a worker
        // has finished, and update_timer must pass FC.foliagecreator_update_timer, so rebuilds
        // happen at most once per interval and workers do not overlap.
        if (visibility_updated == true && update_timer > FC.foliagecreator_update_timer)
        {
            // The camera snapshot and view_distance are written here before the worker starts,
            // because GenerateVisibility reads these fields for its scan window and culling
            // triangle.
            view_distance = FC.foliage_view_distance;
            update_timer = 0f;
            camera_pos = new Vector2(camera.transform.position.x, camera.transform.position.z);
            cam_fwd = camera.transform.forward;
            left_edge = camera.ScreenToWorldPoint(new Vector3(0f, Screen.height * 0.8f, view_distance));
            right_edge = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.8f, view_distance));
            res_x = Screen.width * 1.2f;
            res_y = Screen.height * 1.2f;
            // The lists uploaded here come from the previous worker run, so the mesh on screen
            // lags one rebuild behind the snapshot just taken; an empty vertex list hides the
            // renderer instead.
            if (verts.Count > 0)
            {
                // Clear drops the old vertices and triangles, so the new vertex count below is not
                // checked against stale triangle indices.
                foliage_mesh.Clear();
                // sub1, sub2 and sub3 are the submesh indices for tris, tris_far and tris_mounds.
                // The non-empty lists are packed in that order from 0, and each branch lists
                // materials in the same order so material i draws submesh i. For example, if only
                // tris_far and tris_mounds are filled, there are two submeshes: far quads at 0
                // with the opaque material and mounds at 1 with mound_mat.
                int sub1 = 0;
                int sub2 = 0;
                int sub3 = 0;
                // The seven branches below cover each combination in which at least one of the
                // three lists is non-empty.
                if (tris.Count > 0 && tris_far.Count == 0 && tris_mounds.Count == 0)
                {
                    foliage_mesh.subMeshCount = 1;
                    sub1 = 0;
                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { trans_mat };
                    }else
                    {
                        mr.materials = new Material[] { trans_dead_mat };
                    }
                    
                }
                else if (tris.Count > 0 && tris_far.Count > 0 && tris_mounds.Count == 0)
                {
                    foliage_mesh.subMeshCount = 2;
                    sub1 = 0;
                    sub2 = 1;
                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { trans_mat, op_mat };
                    }else
                    {
                        mr.materials = new Material[] { trans_dead_mat, op_dead_mat };
                    }
                }
                else if (tris.Count > 0 && tris_far.Count > 0 && tris_mounds.Count > 0)
                {
                    foliage_mesh.subMeshCount = 3;
                    sub1 = 0;
                    sub2 = 1;
                    sub3 = 2;
                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { trans_mat, op_mat, mound_mat };
                    }else
                    {
                        mr.materials = new Material[] { trans_dead_mat, op_dead_mat, mound_mat };
                    }
                }
                else if (tris.Count == 0 && tris_far.Count > 0 && tris_mounds.Count == 0)
                {
                    foliage_mesh.subMeshCount = 1;
                    sub2 = 0;
                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { op_mat };
                    }
                    else
                    {
                        mr.materials = new Material[] { op_dead_mat };
                    }
                }
                else if (tris.Count == 0 && tris_far.Count > 0 && tris_mounds.Count > 0)
                {
                    foliage_mesh.subMeshCount = 2;
                    sub2 = 0;
                    sub3 = 1;
                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { op_mat, mound_mat };
                    }
                    else
                    {
                        mr.materials = new Material[] { op_dead_mat, mound_mat };
                    }
                }
                else if (tris.Count == 0 && tris_far.Count == 0 && tris_mounds.Count > 0)
                {
                    foliage_mesh.subMeshCount = 1;
                    sub3 = 0;

                    // mound_mat is used whatever FC.LC.is_dead says, so both arms set the same
                    // array.
                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { mound_mat };
                    }
                    else
                    {
                        mr.materials = new Material[] { mound_mat };
                    }
                }
                else if (tris.Count > 0 && tris_far.Count == 0 && tris_mounds.Count > 0)
                {
                    foliage_mesh.subMeshCount = 2;
                    sub1 = 0;
                    sub3 = 1;

                    if (FC.LC.is_dead == false)
                    {
                        mr.materials = new Material[] { trans_mat, mound_mat };
                    }
                    else
                    {
                        mr.materials = new Material[] { trans_dead_mat, mound_mat };
                    }
                }


                // Vertices go in before triangles because SetTriangles checks indices against the
                // current vertex count; normals and both UV channels must match verts in length,
                // which the worker keeps by adding one entry of each per vertex.
                foliage_mesh.SetVertices(verts);
                foliage_mesh.SetNormals(normals);
                // An empty list is skipped because its unused sub index stays 0 and would
                // overwrite the submesh another list was given.
                if (tris.Count > 0)
                { foliage_mesh.SetTriangles(tris, sub1); }
                if (tris_far.Count > 0)
                { foliage_mesh.SetTriangles(tris_far, sub2); }
                if (tris_mounds.Count > 0)
                { foliage_mesh.SetTriangles(tris_mounds, sub3); }
                foliage_mesh.SetUVs(0, uvs);
                // Channel 1 holds the region's left x and signed width for quads, and a fixed
                // per-type value for mound vertices.
                foliage_mesh.SetUVs(1, uv2s);
                mr.enabled = true;
                // Assigning sharedMesh makes the filter use this Mesh object directly, with no
                // per-renderer copy.
                mf.sharedMesh = foliage_mesh;
            }
            else
            {
                mr.enabled = false;
            }
            // Cleared before the worker starts so the gate stays closed until GenerateVisibility
            // sets the flag at its end. visible is wiped next because the worker writes it only
            // for tiles inside the scan window that reach the distance test, so without the wipe,
            // tiles marked in the last pass would stay marked.
            visibility_updated = false;
            //Clears visibility when starting new generation
            Array.Clear(visible, 0, visible.Length);
            // A new Thread is created for each rebuild; the previous worker reached its end before
            // setting the flag that opened the gate.
            GVThread = null;
            StartGVThread();
        }
        
    }

    // Thread for calculating visible faces
    private void StartGVThread()
    {
        // GenerateVisibility runs on a new background thread; it reads the camera snapshot and FC
        // arrays and writes the shared lists, while the Mesh itself is only touched by Update.
        GVThread = new Thread(GenerateVisibility);
        GVThread.Start();
    }

    /// <summary>
    /// Aborts a worker that may still be running when the application quits; GVThread is null only
    /// until the first rebuild starts one.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (GVThread != null)
        { 
            GVThread.Abort();
        }
    }
    
    private Thread GVThread;
    /// <summary>
    /// visible_count and near_count are reset at the start of each worker pass, so a read during a
    /// pass sees partial totals; near_count counts visible tiles whose squared distance is below
    /// trans_dist.
    /// </summary>
    public int visible_count;
    public int near_count;
    /// <summary>
    /// Handshake between the threads: true means the lists hold a finished build and no worker is
    /// running.
    /// </summary>
    public bool visibility_updated = false;
    public GameObject corn;
    private float update_timer = 0f;
    private float test_timer = 0f;
    /// <summary>
    /// Per-tile scale reused by the worker, from 1 to 3 for hay mounds and from 1 to 5 for quads;
    /// it holds the value only for the tile being built.
    /// </summary>
    private float scale_value = 1f;
    public double time = 0.0;
    public double prev_time = 0.0;
    /// <summary>
    /// Number of tiles examined in the scan window during the last culling pass.
    /// </summary>
    public int iter_count = 0;
    public int time_count = 0;
    public float clear_capacity_timer = 0f;
    /// <summary>
    /// Worker body with two passes. The first scans the window around the camera and marks tiles in
    /// visible with their squared distance; the second walks the whole grid and appends quads or
    /// mound geometry for each marked tile to the shared lists. Finally it sets visibility_updated
    /// so Update can upload the result.
    /// </summary>
    private void GenerateVisibility()
    {
        float distance;
        int x_distance = 0;
        int y_distance = 0;
        visible_count = 0;
        near_count = 0;
        // Culling triangle in the xz plane: the camera point pulled back 5 units against its
        // forward direction, then the far right and far left edge points. Pulling the apex back
        // widens the triangle near the camera.
        Vector2[] frust_points = new Vector2[] { new Vector2(camera_pos.x-(cam_fwd*5f).x, camera_pos.y-(cam_fwd*5f).z), new Vector2(right_edge.x,right_edge.z),new Vector2(left_edge.x,left_edge.z)};
        iter_count = 0;
        // The scan window is the camera position ± view_distance converted to grid indices and
        // clamped to [0, 256]. For example, camera x 300, view_distance 60 and tile_offset.x 256
        // give minx 0 and maxx 104; the loops use x < maxx, so index 256 is never reached.
        int minx = (int)Mathf.Clamp(camera_pos.x-view_distance-tile_offset.x,0f,256f);
        int maxx = (int)Mathf.Clamp(camera_pos.x+view_distance-tile_offset.x,0f,256f);
        int miny = (int)Mathf.Clamp(camera_pos.y - view_distance-tile_offset.y, 0f, 256f);
        int maxy = (int)Mathf.Clamp(camera_pos.y + view_distance-tile_offset.y, 0f, 256f);
        debug1 = new Vector2(minx, maxx);
        debug2 = new Vector2(miny, maxy);
        int total_loops = (int)((maxx - minx) * (maxy - miny)*0.5f);
        time_count = 0;
        // j holds the previous polygon vertex for the even-odd test; each test ends with j equal
        // to the last index, so every tile's test starts with j at Length - 1 as the test needs.
        int j = frust_points.Length - 1;
        for (int x = minx; x < maxx;x++)
        {
            for (int y = miny; y < maxy; y++)
            {
                // Counts every tile in the window, including those skipped for growth_data[x, y,
                // 7] equal to 0 or growth_data[x, y, 1] below 1.
                iter_count++;
                // Skips tiles that have no height or growth stage
                if (FC.growth_data[x, y, 7] == 0 || FC.growth_data[x,y,1] < 1)
                {

                }else
                {
                    // Checks to see in the field is within the camera's bounds (precalculated)
                    Vector2 coords = new Vector2(x + tile_offset.x, y + tile_offset.y);
                    // Even-odd ray cast on the tile's world coordinates, the same test as
                    // ContainsPoint done inline. Each triangle edge that spans coords.y and
                    // crosses to the right of the tile flips inBounds, and an odd number of flips
                    // means the tile is inside.
                    bool inBounds = false;
                    for (int i = 0; i < frust_points.Length; i++)
                    {
                        // The half-open comparison counts a crossing through a shared vertex only
                        // once and excludes horizontal edges, so the division below never has a
                        // zero denominator.
                        if ((frust_points[i].y <= coords.y && coords.y < frust_points[j].y) ||
                            (frust_points[j].y <= coords.y && coords.y < frust_points[i].y))
                        {
                            // Edge x at height coords.y by linear interpolation between the edge's
                            // endpoints; the tile flips only when it lies left of that crossing.
                            if (coords.x < ( ( (frust_points[j].x - frust_points[i].x) * (coords.y - frust_points[i].y) ) / (frust_points[j].y - frust_points[i].y) + frust_points[i].x))
                                inBounds = !inBounds;
                        }
                        j = i;
                    }
                    if (inBounds)
                    {
                        // Offsets are truncated to int before squaring, so a tile 3.7 units away
                        // on x counts as 3.
                        x_distance = (int)((tile_offset.x + x) - camera_pos.x);
                        // Branch-free absolute value: v >> 31 is 0 for non-negative v and -1 for
                        // negative v, so v = -5 gives (-5 - 1) ^ -1 = 5, and v = 5 stays 5.
                        x_distance = (x_distance + (x_distance >> 31)) ^ (x_distance >> 31);
                        y_distance = (int)((tile_offset.y + y) - camera_pos.y);
                        y_distance = (y_distance + (y_distance >> 31)) ^ (y_distance >> 31);
                        // distance is the squared distance, so the later comparisons against
                        // view_distance², trans_dist and the mound limit 22500 are all against
                        // squared values.
                        distance = x_distance * x_distance + y_distance * y_distance;
                    }
                    else 
                    {
                        // Tiles outside the triangle are skipped, and their visible entries keep
                        // the false that Update wrote.
                        distance = 100000f;
                        continue;
                    }
                    
                    // Compared against view_distance² because distance is already squared; tiles
                    // beyond it stay unmarked.
                    if (distance <= view_distance * view_distance)
                    {
                        // Density test: the falloff term is 1 at the camera and drops to 0 at the
                        // view edge, and it is added to FC.LC.distance_values[x, y]. With
                        // view_distance 60, distance_power 1 and a squared distance of 400, the
                        // term is 1 - 400/3600 ≈ 0.889, so the tile shows only if
                        // FC.LC.distance_values[x, y] exceeds about 0.061.
                        if (FC.LC.distance_values[x, y] + Mathf.Clamp01(1f - Mathf.Pow(distance, distance_power) / (view_distance * view_distance)) > 0.95f)
                        {
                            visible[x, y] = true;
                            // Stored for the mesh pass, which reads it for the mound cutoff, both
                            // scale formulas and the near/far split; it is written only for tiles
                            // marked visible.
                            distance_values[x, y] = (uint)distance;
                            visible_count++;
                            if (distance < trans_dist)
                            {
                                near_count++;
                            }
                        }
                        else
                        {
                            // Set explicitly for tiles that fail the density test; after the clear
                            // in Update the entry already holds this value.
                            visible[x, y] = false;
                        }
                    }
                }                
            }
        }
        // The lists are cleared only after the culling pass, while visibility_updated is still
        // false, so Update does not read them while they are partly filled.
        verts.Clear();
        normals.Clear();
        uvs.Clear();
        uv2s.Clear();
        tris_far.Clear();
        tris.Clear();
        tris_mounds.Clear();
        // ac_tris counts tiles that received a quad, and count_tris and count_tris_far count
        // indices added to tris and tris_far.
        int ac_tris = 0;
        int count_tris = 0;
        int count_tris_mounds = 0;
        int count_tris_far = 0;
        
        // The mesh pass walks the full 256 by 256 grid, not just the scan window; visible can only
        // be true inside the window.
        for (int x = 0; x < 256; x++)
        {
            for (int y = 0; y < 256; y++)
            {
                if (visible[x, y])
                {
                    // sum_tris is the index of this tile's first vertex, added to every local
                    // triangle index so that quads and mounds share one vertex list.
                    int sum_tris = verts.Count;
                    // Hay, dry hay and straw mound tiles take the mound path when close enough;
                    // otherwise control continues to the quad path below.
                    if (FC.foliage_type[x,y] == FieldController.CropType.hay_mound || FC.foliage_type[x,y] == FieldController.CropType.hay_mound_dry || FC.foliage_type[x,y] == FieldController.CropType.straw_mound)
                    {
                        // 22500 is 150 squared, so mounds are built only within 150 units. Farther
                        // mound tiles fall through to the quad path, where no crop branch matches
                        // their type, so they get zero UVs and normals.
                        if (distance_values[x,y] < 22500)
                        {
                            // Mounds are thinned to a checkerboard. A tile with both indices even
                            // always shows. One with odd x and even y shows only between two
                            // harvested or two hay neighbours along x, and even x with odd y does
                            // the same along y. A tile with both indices odd does not show. For
                            // example, tile (3, 4) shows if tiles (2, 4) and (4, 4) are both
                            // harvested.
                            bool showSquare = (x % 2 == 0 && y % 2 == 0);

                            if (!showSquare)
                            {
                                if (x % 2 == 1 && y % 2 == 0)
                                {
                                    // x + 1 < 256 guards the right neighbour; the left neighbour x
                                    // - 1 is at least 0 because x is odd here.
                                    if (x + 1 < 256 && ((FC.foliage_type[x + 1, y] == FieldController.CropType.harvested &&
                                        FC.foliage_type[x - 1, y] == FieldController.CropType.harvested)
                                        || (FC.foliage_type[x + 1, y] == FieldController.CropType.hay &&
                                        FC.foliage_type[x - 1, y] == FieldController.CropType.hay)))
                                    {
                                        showSquare = true;

                                    }
                                    
                                }
                                if (x % 2 == 0 && y % 2 == 1)
                                {
                                    // y + 1 < 256 guards the upper neighbour; y - 1 is at least 0
                                    // because y is odd here.
                                    if (y + 1 < 256 && ((FC.foliage_type[x, y + 1] == FieldController.CropType.harvested &&
                                        FC.foliage_type[x, y - 1] == FieldController.CropType.harvested)
                                        || (FC.foliage_type[x, y + 1] == FieldController.CropType.hay &&
                                        FC.foliage_type[x, y - 1] == FieldController.CropType.hay)))
                                    {
                                        showSquare = true;

                                    }
                                }
                            }

                            if (showSquare)
                            {
                                if (FC.foliage_type[x, y] == FieldController.CropType.hay_mound)
                                {
                                    // Hay mounds grow with distance: the scale is sqrt(squared
                                    // distance) / 125 × 3, clamped to [1, 3]. A tile 100 units
                                    // away gets 2.4, and anything under about 42 units gets 1.
                                    // Straw and dry hay keep scale 1.
                                    scale_value = Mathf.Clamp(Mathf.Sqrt(distance_values[x, y]) / 125f * 3f, 1f, 3f);
                                }
                                else
                                {
                                    scale_value = 1f;
                                }
                                
                                // Each source vertex is placed in grid space and gets one UV and
                                // one uv2 entry; random_bool[x, y, 1] picks which orientation of
                                // the mound is built.
                                for (int v = 0; v < HayStrawMound_verts.Length; v++)
                                {

                                    if (random_bool[x, y, 1] == true)
                                    {
                                        if (FC.foliage_type[x, y] == FieldController.CropType.straw_mound)
                                        {
                                            // Straw ignores scale_value and is turned about the up
                                            // axis by growth_data[x, y, 5] degrees. The position
                                            // adds 0.06 to x when y is odd and 0.06 to z when x is
                                            // odd, so mounds off the even grid shift slightly; the
                                            // height is growth_data[x, y, 7] / 100.
                                            verts.Add((Quaternion.AngleAxis(FC.growth_data[x, y, 5], Vector3.up) * HayStrawMound_verts[v]) + new Vector3((float)x+((float)y%2)*0.06f, FC.growth_data[x, y, 7] / 100f, (float)y + ((float)x % 2) * 0.06f));
                                        }
                                        else
                                        {
                                            // Hay mounds scale x and z by scale_value and y by
                                            // 0.25 + growth_data[x, y, 4] / 10, clamped to [0.25,
                                            // 1.25]; for example, a value of 5 gives 0.75.
                                            verts.Add(Vector3.Scale(HayStrawMound_verts[v], new Vector3(scale_value,Mathf.Clamp((0.25f + FC.growth_data[x, y, 4] / 10f), 0.25f, 1.25f),scale_value)) + new Vector3((float)x + ((float)y % 2) * 0.06f, FC.growth_data[x, y, 7] / 100f, (float)y + ((float)x % 2) * 0.06f));
                                        }
                                        // For mounds, uv2 holds a per-type constant in x instead
                                        // of a width pair: 0.85 for hay, 1.05 for straw, and for
                                        // dry hay 1.05 in this orientation but 1.15 in the other.
                                        if (FC.foliage_type[x, y] == FieldController.CropType.hay_mound)
                                        {
                                            uvs.Add(HayStrawMound_uvs[v]);
                                            uv2s.Add(new Vector2(0.85f, 0f));
                                        }
                                        else if (FC.foliage_type[x, y] == FieldController.CropType.hay_mound_dry)
                                        {
                                            uvs.Add(HayStrawMound_uvs[v]);
                                            uv2s.Add(new Vector2(1.05f, 0f));
                                        }
                                        else if (FC.foliage_type[x, y] == FieldController.CropType.straw_mound)
                                        {
                                            // Straw reuses the mound UVs shifted 0.5 along u.
                                            uvs.Add(new Vector2(HayStrawMound_uvs[v].x + 0.5f, HayStrawMound_uvs[v].y));
                                            uv2s.Add(new Vector2(1.05f, 0f));
                                        }
                                        else
                                        {
                                            uv2s.Add(Vector2.zero);
                                        }
                                    }
                                    else
                                    {
                                        if (FC.foliage_type[x, y] == FieldController.CropType.straw_mound)
                                        {
                                            verts.Add((Quaternion.AngleAxis(FC.growth_data[x, y, 5], Vector3.up) * HayStrawMound_verts[v]) + new Vector3((float)x + ((float)y % 2) * 0.06f, FC.growth_data[x, y, 7] / 100f, (float)y + ((float)x % 2) * 0.06f));
                                        }
                                        else
                                        {
                                            // In this orientation, hay mounds are also turned 90
                                            // degrees about the up axis after scaling; straw gets
                                            // the same growth_data[x, y, 5] rotation as in the
                                            // first orientation.
                                            verts.Add((Quaternion.AngleAxis(90f, Vector3.up)) * Vector3.Scale(HayStrawMound_verts[v], new Vector3(scale_value, Mathf.Clamp((0.25f + FC.growth_data[x, y, 4] / 10f), 0.25f, 1.25f), scale_value)) + new Vector3((float)x + ((float)y % 2) * 0.06f, FC.growth_data[x, y, 7] / 100f, (float)y + ((float)x % 2) * 0.06f));
                                        }
                                        if (FC.foliage_type[x, y] == FieldController.CropType.hay_mound)
                                        {
                                            uvs.Add(HayStrawMound_uvs[v]);
                                            uv2s.Add(new Vector2(0.85f, 0f));
                                        }
                                        else if (FC.foliage_type[x, y] == FieldController.CropType.hay_mound_dry)
                                        {
                                            uvs.Add(HayStrawMound_uvs[v]);
                                            uv2s.Add(new Vector2(1.15f, 0f));
                                        }
                                        else if (FC.foliage_type[x, y] == FieldController.CropType.straw_mound)
                                        {
                                            uvs.Add(new Vector2(HayStrawMound_uvs[v].x + 0.5f, HayStrawMound_uvs[v].y));
                                            uv2s.Add(new Vector2(1.05f, 0f));
                                        }
                                        else
                                        {
                                            uv2s.Add(Vector2.zero);
                                        }
                                    }


                                }
                                // Mound triangles keep the source winding and, shifted by
                                // sum_tris, go only to tris_mounds, so mounds draw in their own
                                // submesh whatever their distance.
                                for (int v = 0; v < HayStrawMound_tris.Length; v++)
                                {
                                    tris_mounds.Add(HayStrawMound_tris[v] + sum_tris);
                                }
                                // Normals are appended as stored in the source mesh, one per
                                // source vertex, which keeps normals the same length as verts.
                                normals.AddRange(HayStrawMound_normals);
                            }
                            // A mound tile within range gets no quad, whether or not its
                            // checkerboard test passed.
                            continue;
                        }
                    }
                    // Quad scale grows with distance: sqrt(squared distance) / 100 × 5, clamped to
                    // [1, 5]. A tile 60 units away gets 3, and tiles under 20 units get 1. It is
                    // stored in each vertex normal's z.
                    scale_value = Mathf.Clamp(Mathf.Sqrt(distance_values[x, y]) / 100f * 5f, 1f, 5f);
                    // z runs over six triangle indices, and only the first four add a vertex, so
                    // each tile contributes four vertices and two triangles.
                    for (int z= 0; z < 6; z++)
                    {
                        
                        
                        if (z < 4)
                        {
                            // All four corners share the tile position and the height
                            // growth_data[x, y, 7] / 100. They differ only in the normal (x
                            // half-width, y height, z scale) and UV data, so any spread into a
                            // visible quad must come from those per-vertex values.
                            verts.Add(new Vector3(x, FC.growth_data[x, y, 7] / 100f, y));
                            //===================================================================================
                            //                                 CORN
                            //===================================================================================
                            if (FC.foliage_type[x, y] == FieldController.CropType.corn)
                            {
                                // The stage comes from growth_data[x, y, 1]. u is the atlas u
                                // divided by a size factor and multiplied by a per-stage constant.
                                // For corn stage 1 the factor is growth_data[x, y, 2] / 0.45 /
                                // 1000, so a value of 450 gives factor 1, and corner 1's u is
                                // 0.9155 × 8 = 7.324.
                                if (FC.growth_data[x, y, 1] == 1)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(corn1_uv[z].x / ((FC.growth_data[x, y, 2] / 0.45f) / 1000f) * 8f, corn1_uv[z].y));
                                        // uv2 is the same for all four corners: the region's left
                                        // x and width, here (0.803, 0.1125); the flipped table
                                        // gives (0.9155, -0.1125), so the region reads mirrored.
                                        uv2s.Add(new Vector2(corn1_uv[0].x, corn1_uv[1].x - corn1_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(corn1_flipped_uv[z].x / ((FC.growth_data[x, y, 2] / 0.45f) / 1000f) * 8f, corn1_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(corn1_flipped_uv[0].x, corn1_flipped_uv[1].x - corn1_flipped_uv[0].x));
                                    }
                                    // Normal x is the corner's half-width from corn1_uv2, and y is
                                    // its height scaled by the same size factor as the u divisor,
                                    // so a larger growth_data[x, y, 2] gives a taller quad.
                                    normals.Add(new Vector3(corn1_uv2[z].x, corn1_uv2[z].y * ((FC.growth_data[x, y, 2] / 0.45f) / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 2)
                                {
                                    // Stage 2 uses 0.75 in place of 0.45; stages 3 and 4 use
                                    // growth_data[x, y, 2] / 1000 directly, and stage 4 multiplies
                                    // by 14.24 instead of 8.
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(corn2_uv[z].x / ((FC.growth_data[x, y, 2] / 0.75f) / 1000f) * 8f, corn2_uv[z].y));
                                        uv2s.Add(new Vector2(corn2_uv[0].x, corn2_uv[1].x - corn2_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(corn2_flipped_uv[z].x / ((FC.growth_data[x, y, 2] / 0.75f) / 1000f) * 8f, corn2_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(corn2_flipped_uv[0].x, corn2_flipped_uv[1].x - corn2_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(corn2_uv2[z].x, corn2_uv2[z].y * ((FC.growth_data[x, y, 2] / 0.75f) / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 3)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(corn3_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 8f, corn3_uv[z].y));
                                        uv2s.Add(new Vector2(corn3_uv[0].x, corn3_uv[1].x - corn3_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(corn3_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 8f, corn3_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(corn3_flipped_uv[0].x, corn3_flipped_uv[1].x - corn3_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(corn3_uv2[z].x, corn3_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 4)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(corn4_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 14.24f, corn4_uv[z].y));
                                        uv2s.Add(new Vector2(corn4_uv[0].x, corn4_uv[1].x - corn4_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(corn4_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 14.24f, corn4_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(corn4_flipped_uv[0].x, corn4_flipped_uv[1].x - corn4_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(corn4_uv2[z].x, corn4_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else
                                {
                                    // Any other stage value gets zero UVs and a zero normal but
                                    // still adds its vertex and triangles, which keeps all
                                    // per-vertex lists the same length.
                                    uvs.Add(Vector2.zero);
                                    uv2s.Add(Vector2.zero);
                                    normals.Add(Vector3.zero);
                                }
                            }
                            //===================================================================================
                            //                                 WHEAT
                            //===================================================================================
                            else if (FC.foliage_type[x, y] == FieldController.CropType.wheat)
                            {
                                // Wheat and barley share the stage 1 and stage 2 tables, and every
                                // stage uses growth_data[x, y, 2] / 1000 as the factor with
                                // multiplier 4. For example, stage 2 with value 500 gives corner 3
                                // u = 0.2387 / 0.5 × 4 = 1.9096 and the normal (0.5, 0.5, scale).
                                if (FC.growth_data[x, y, 1] == 1)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(wheat_barley1_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) *4f, wheat_barley1_uv[z].y));
                                        uv2s.Add(new Vector2(wheat_barley1_uv[0].x, wheat_barley1_uv[1].x - wheat_barley1_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(wheat_barley1_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat_barley1_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(wheat_barley1_flipped_uv[0].x, wheat_barley1_flipped_uv[1].x - wheat_barley1_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(wheat_barley1_uv2[z].x, wheat_barley1_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 2)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(wheat2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f)*4f, wheat2_uv[z].y));
                                        uv2s.Add(new Vector2(wheat2_uv[0].x, wheat2_uv[1].x - wheat2_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(wheat2_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat2_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(wheat2_flipped_uv[0].x, wheat2_flipped_uv[1].x - wheat2_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(wheat2_uv2[z].x, wheat2_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 3)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(wheat3_uv[z].x / (FC.growth_data[x, y, 2] / 1000f)*4f, wheat3_uv[z].y));
                                        uv2s.Add(new Vector2(wheat3_uv[0].x, wheat3_uv[1].x - wheat3_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(wheat3_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat3_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(wheat3_flipped_uv[0].x, wheat3_flipped_uv[1].x - wheat3_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(wheat3_uv2[z].x, wheat3_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else
                                {
                                    uvs.Add(Vector2.zero);
                                    uv2s.Add(Vector2.zero);
                                    normals.Add(Vector3.zero);
                                }
                            }
                            //===================================================================================
                            //                                BARLEY
                            //===================================================================================
                            else if (FC.foliage_type[x, y] == FieldController.CropType.barley)
                            {
                                if (FC.growth_data[x, y, 1] == 1)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(wheat_barley1_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat_barley1_uv[z].y));
                                        uv2s.Add(new Vector2(wheat_barley1_uv[0].x, wheat_barley1_uv[1].x - wheat_barley1_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(wheat_barley1_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat_barley1_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(wheat_barley1_flipped_uv[0].x, wheat_barley1_flipped_uv[1].x - wheat_barley1_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(wheat_barley1_uv2[z].x, wheat_barley1_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 2)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(wheat2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat2_uv[z].y));
                                        uv2s.Add(new Vector2(wheat2_uv[0].x, wheat2_uv[1].x - wheat2_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(wheat2_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, wheat2_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(wheat2_flipped_uv[0].x, wheat2_flipped_uv[1].x - wheat2_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(wheat2_uv2[z].x, wheat2_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 3)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        // Barley stage 3 takes its atlas region from the barley3
                                        // tables but its size from wheat3_uv2.
                                        uvs.Add(new Vector2(barley3_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, barley3_uv[z].y));
                                        uv2s.Add(new Vector2(barley3_uv[0].x, barley3_uv[1].x - barley3_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(barley3_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 4f, barley3_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(barley3_flipped_uv[0].x, barley3_flipped_uv[1].x - barley3_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(wheat3_uv2[z].x, wheat3_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else
                                {
                                    uvs.Add(Vector2.zero);
                                    uv2s.Add(Vector2.zero);
                                    normals.Add(Vector3.zero);
                                }
                            }
                            //===================================================================================
                            //                                SOYBEANS
                            //===================================================================================
                            else if (FC.foliage_type[x, y] == FieldController.CropType.soybeans)
                            {
                                // Soybean multipliers differ per stage: 8 for stage 1, 6.6 for
                                // stage 2 and 26 for stage 3.
                                if (FC.growth_data[x, y, 1] == 1)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(soybeans1_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 8f, soybeans1_uv[z].y));
                                        uv2s.Add(new Vector2(soybeans1_uv[0].x, soybeans1_uv[1].x - soybeans1_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(soybeans1_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 8f, soybeans1_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(soybeans1_flipped_uv[0].x, soybeans1_flipped_uv[1].x - soybeans1_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(soybeans1_uv2[z].x, soybeans1_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 2)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(soybeans2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 6.6f, soybeans2_uv[z].y));
                                        uv2s.Add(new Vector2(soybeans2_uv[0].x, soybeans2_uv[1].x - soybeans2_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(soybeans2_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 6.6f, soybeans2_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(soybeans2_flipped_uv[0].x, soybeans2_flipped_uv[1].x - soybeans2_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(soybeans2_uv2[z].x, soybeans2_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] == 3)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(soybeans3_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 26f, soybeans3_uv[z].y));
                                        uv2s.Add(new Vector2(soybeans3_uv[0].x, soybeans3_uv[1].x - soybeans3_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(soybeans3_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 26f, soybeans3_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(soybeans3_flipped_uv[0].x, soybeans3_flipped_uv[1].x - soybeans3_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(soybeans3_uv2[z].x, soybeans3_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else
                                {
                                    uvs.Add(Vector2.zero);
                                    uv2s.Add(Vector2.zero);
                                    normals.Add(Vector3.zero);
                                }
                            }
                            //===================================================================================
                            //                                  HAY
                            //===================================================================================
                            else if (FC.foliage_type[x, y] == FieldController.CropType.hay)
                            {
                                // Hay stage 1 uses the grass1 region with multiplier 16. Stage 2
                                // and above uses the hay2 region when the coin flag is true and
                                // the unflipped grass2 region otherwise, both with multiplier 2
                                // and sizes from hay2_uv2.
                                if (FC.growth_data[x, y, 1] == 1)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(grass1_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_uv[z].y));
                                        uv2s.Add(new Vector2(grass1_uv[0].x, grass1_uv[1].x - grass1_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(grass1_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_flipped_uv[z].y));
                                        uv2s.Add(new Vector2(grass1_flipped_uv[0].x, grass1_flipped_uv[1].x - grass1_flipped_uv[0].x));
                                    }
                                    normals.Add(new Vector3(grass1_uv2[z].x, grass1_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else if (FC.growth_data[x, y, 1] >= 2)
                                {
                                    if (random_bool[x, y, 1] == true)
                                    {
                                        uvs.Add(new Vector2(hay2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 2f, hay2_uv[z].y));
                                        uv2s.Add(new Vector2(hay2_uv[0].x, hay2_uv[1].x - hay2_uv[0].x));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(grass2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 2f, grass2_uv[z].y));
                                        uv2s.Add(new Vector2(grass2_uv[0].x, grass2_uv[1].x - grass2_uv[0].x));
                                    }
                                    normals.Add(new Vector3(hay2_uv2[z].x, hay2_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f),scale_value));
                                }
                                else
                                {
                                    uvs.Add(Vector2.zero);
                                    uv2s.Add(Vector2.zero);
                                    normals.Add(Vector3.zero);
                                }
                            }
                            //===================================================================================
                            //                                 GRASS
                            //===================================================================================
                            else if (FC.foliage_type[x, y] == FieldController.CropType.grass)
                            {
                                // Grass with growth_data[x, y, 6] equal to 3 replaces the flipped
                                // alternative with the grass2 region at multiplier 2; any other
                                // value uses the flipped grass1 tables. Stage 1 sizes come from
                                // grass1_uv2, and stage 2 and above from grass2_uv2.
                                if (FC.growth_data[x, y, 6] == 3)
                                {
                                    if (FC.growth_data[x, y, 1] == 1)
                                    {
                                        if (random_bool[x, y, 1] == true)
                                        {
                                            uvs.Add(new Vector2(grass1_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_uv[z].y));
                                            uv2s.Add(new Vector2(grass1_uv[0].x, grass1_uv[1].x - grass1_uv[0].x));
                                        }
                                        else
                                        {
                                            uvs.Add(new Vector2(grass2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 2f, grass2_uv[z].y));
                                            uv2s.Add(new Vector2(grass2_uv[0].x, grass2_uv[1].x - grass2_uv[0].x));
                                        }
                                        normals.Add(new Vector3(grass1_uv2[z].x, grass1_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f), scale_value));
                                    }
                                    else if (FC.growth_data[x, y, 1] >= 2)
                                    {
                                        if (random_bool[x, y, 1] == true)
                                        {
                                            uvs.Add(new Vector2(grass1_long_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_long_uv[z].y));
                                            uv2s.Add(new Vector2(grass1_long_uv[0].x, grass1_long_uv[1].x - grass1_long_uv[0].x));
                                        }
                                        else
                                        {
                                            uvs.Add(new Vector2(grass2_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 2f, grass2_uv[z].y));
                                            uv2s.Add(new Vector2(grass2_uv[0].x, grass2_uv[1].x - grass2_uv[0].x));
                                        }
                                        normals.Add(new Vector3(grass2_uv2[z].x, grass2_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f), scale_value));
                                    }
                                    else
                                    {
                                        uvs.Add(Vector2.zero);
                                        uv2s.Add(Vector2.zero);
                                        normals.Add(Vector3.zero);
                                    }
                                }
                                else
                                {
                                    if (FC.growth_data[x, y, 1] == 1)
                                    {
                                        if (random_bool[x, y, 1] == true)
                                        {
                                            uvs.Add(new Vector2(grass1_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_uv[z].y));
                                            uv2s.Add(new Vector2(grass1_uv[0].x, grass1_uv[1].x - grass1_uv[0].x));
                                        }
                                        else
                                        {
                                            uvs.Add(new Vector2(grass1_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_flipped_uv[z].y));
                                            uv2s.Add(new Vector2(grass1_flipped_uv[0].x, grass1_flipped_uv[1].x - grass1_flipped_uv[0].x));
                                        }
                                        normals.Add(new Vector3(grass1_uv2[z].x, grass1_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f), scale_value));
                                    }
                                    else if (FC.growth_data[x, y, 1] >= 2)
                                    {
                                        if (random_bool[x, y, 1] == true)
                                        {
                                            uvs.Add(new Vector2(grass1_long_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_long_uv[z].y));
                                            uv2s.Add(new Vector2(grass1_long_uv[0].x, grass1_long_uv[1].x - grass1_long_uv[0].x));
                                        }
                                        else
                                        {
                                            uvs.Add(new Vector2(grass1_long_flipped_uv[z].x / (FC.growth_data[x, y, 2] / 1000f) * 16f, grass1_long_flipped_uv[z].y));
                                            uv2s.Add(new Vector2(grass1_long_flipped_uv[0].x, grass1_long_flipped_uv[1].x - grass1_long_flipped_uv[0].x));
                                        }
                                        normals.Add(new Vector3(grass2_uv2[z].x, grass2_uv2[z].y * (FC.growth_data[x, y, 2] / 1000f), scale_value));
                                    }
                                    else
                                    {
                                        uvs.Add(Vector2.zero);
                                        uv2s.Add(Vector2.zero);
                                        normals.Add(Vector3.zero);
                                    }
                                }
                            }
                            else
                            {
                                // Types with no branch here, including mound types beyond the
                                // mound range, still get a vertex with zero UVs and a zero normal.
                                uvs.Add(Vector2.zero);
                                uv2s.Add(Vector2.zero);
                                normals.Add(Vector3.zero);
                            }
                        }
                        // The near/far choice is made per tile, so both triangles of a quad land
                        // in the same list. Because distance_values holds squared distance,
                        // trans_dist acts as a squared threshold: 400 keeps tiles nearer than 20
                        // units in tris.
                        if (distance_values[x, y] < trans_dist)
                        {
                            tris.Add(quad_tris[z] + sum_tris);
                            count_tris++;
                        }
                        else
                        {
                            tris_far.Add(quad_tris[z] + sum_tris);
                            count_tris_far++;
                        }
                    }
                    ac_tris++;
                    
                }
            }
        }
        // Set last, after every list is complete, so Update uploads finished data and may start
        // the next worker.
        visibility_updated = true;
    }


    /// <summary>
    /// Even-odd point-in-polygon test: it counts the edges whose half-open y span holds point.y and
    /// that cross to the right of the point, so horizontal edges are skipped and shared vertices
    /// count once. For the triangle (0,0), (10,0), (0,10) and the point (2,2), only the edge from
    /// (10,0) to (0,10) qualifies, crossing at x 8 &gt; 2, so it returns true. GenerateVisibility
    /// performs the same test inline.
    /// </summary>
    bool ContainsPoint(Vector2[] polygon_points, Vector2 point)
    {
        int j = polygon_points.Length - 1;
        bool inside = false;
        for (int i = 0; i < polygon_points.Length; j = i++)
        {
            if (((polygon_points[i].y <= point.y && point.y < polygon_points[j].y) ||
                 (polygon_points[j].y <= point.y && point.y < polygon_points[i].y)) &&
                 (point.x < (polygon_points[j].x - polygon_points[i].x) * (point.y - polygon_points[i].y) / (polygon_points[j].y - polygon_points[i].y) + polygon_points[i].x))
                inside = !inside;
        }
        return inside;
    }

    /// <summary>
    /// Sets the capacity of all seven shared lists. With clear_caps true it empties them and
    /// shrinks capacity to 0, clearing first so Capacity is never set below Count. Otherwise it
    /// reserves view_distance² × 6 entries for verts, normals, uvs and both quad triangle lists, ×
    /// 4 for uv2s and × 15 for tris_mounds, which is 21600, 14400 and 54000 at view_distance 60.
    /// Update calls it to release after ten seconds stopped and to reserve when capacity is below
    /// 10.
    /// </summary>
    public void SetupArrayCapacities(bool clear_caps)
    {
        if (clear_caps)
        {
            verts.Clear();
            normals.Clear();
            uvs.Clear();
            uv2s.Clear();
            tris_far.Clear();
            tris.Clear();
            tris_mounds.Clear();
            verts.Capacity = 0;
            normals.Capacity = 0;
            uvs.Capacity = 0;
            uv2s.Capacity = 0;
            tris_far.Capacity = 0;
            tris.Capacity = 0;
            tris_mounds.Capacity = 0;
        }
        else
        {
            verts.Capacity = (int)(view_distance * view_distance * 6f);
            normals.Capacity = (int)(view_distance * view_distance * 6f);
            uvs.Capacity = (int)(view_distance * view_distance * 6f);
            uv2s.Capacity = (int)(view_distance * view_distance * 4f);
            tris_far.Capacity = (int)(view_distance * view_distance * 6f);
            tris.Capacity = (int)(view_distance * view_distance * 6f);
            tris_mounds.Capacity = (int)(view_distance * view_distance * 30 * 0.5f);
        }
    }
}
