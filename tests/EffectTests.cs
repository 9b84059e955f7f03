/*
 * Builds each visual effect from objects made in the test, runs the game for a set time, and
 * checks the numbers the effect leaves. These include which light maps and cubemaps the lighting
 * manager hands out, where the baker puts lights and the shadow camera, how a wall's fade value
 * moves, and the quads of blob shadows. The wire's shape, particle and shrapnel counts, and the
 * bounds of camera shake are checked too. Helpers build the lighting sets, shaders, lights and
 * emitters the tests need.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// What shapes the picture: lighting sets, see-through buildings, shadows and details, explosions, shake.
public class EffectTests : GameTest
{
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) { CameraTests.Near(expected, actual, tolerance); }

	static CubeLightManager.LightSettings Maps(string name, float exposure)
	{
		CubeLightManager.LightSettings s = new CubeLightManager.LightSettings();
		s.lightMap0 = Placeholder.Texture(name + " lightmap 0"); s.lightMap1 = Placeholder.Texture(name + " lightmap 1"); s.lightMap2 = Placeholder.Texture(name + " lightmap 2");
		s.diffuseCubemap = new Cubemap(16); s.specularCubemap = new Cubemap(16); s.skinCubemap = new Cubemap(16);
		s.diffuseHDRCubemap = new Cubemap(16); s.specularHDRCubemap = new Cubemap(16); s.skinHDRCubemap = new Cubemap(16);
		s.hdrExposure = exposure;
		return s;
	}

	static Shader NewShader(string source) { return new Material(source).shader; }

	[Fact]
	public void TheGlowEffectTurnsTheLightingToHighRangeAtItsSetsExposure()
	{
		GameObject lighting = Placeholder.Object("Lighting", typeof(CubeLightManager));
		CubeLightManager clm = Placeholder.Get<CubeLightManager>(lighting);
		clm.sunshine = Maps("Sunshine", 1.5f);
		clm.night = Maps("Night", 0.6f);
		GameObject camera = Placeholder.Object("Camera", typeof(Camera), typeof(TelnovioGlowEffect));
		TelnovioGlowEffect glow = Placeholder.Get<TelnovioGlowEffect>(camera);
		glow.compositeShader = NewShader("Shader \"Glow composite\" {}");
		glow.downsampleShader = NewShader("Shader \"Glow downsample\" {}");
		Placeholder.Activate(lighting, camera);
		Run(0.1f);
		// With the glow effect on the camera, the manager turns HDR on and the glow takes the
		// active set's exposure, 1.5 for sunshine.
		Assert.True(clm.hdr);
		Assert.Equal(1.5f, glow.exposure);
		// Slots follow the set's maps: light map 2 and the skin cubemap sit in slot 2.
		Assert.Same(clm.sunshine.lightMap2, clm.lightMaps[2]);
		Assert.Same(clm.sunshine.skinCubemap, clm.cubemaps[2]);

		clm.lighting = CubeLightManager.Lighting.NIGHT;
		// Changing the lighting swaps the maps at once, with the HDR diffuse cubemap in slot 0
		// while HDR is on. The glow exposure follows only after a frame.
		Assert.Same(clm.night.lightMap0, clm.lightMaps[0]);
		Assert.Same(clm.night.diffuseHDRCubemap, clm.cubemaps[0]);
		Run(0.1f);
		Assert.Equal(0.6f, glow.exposure);
		glow.enabled = false;
		// Disabling the glow turns HDR off and puts the plain diffuse cubemap back in slot 0.
		Assert.False(clm.hdr);
		Assert.Same(clm.night.diffuseCubemap, clm.cubemaps[0]);
		NoErrors();
	}

	static Light AddLight(GameObject rig, Color color, Vector3 direction)
	{
		GameObject go = new GameObject("Light");
		go.transform.parent = rig.transform;
		go.transform.rotation = Quaternion.LookRotation(direction);
		Light light = (Light)go.AddComponent(typeof(Light));
		light.color = color;
		return light;
	}

	[Fact]
	public void TheCubeLightRendererBakesEachSetUnderItsLightsAndItsBrightestLightsShadow()
	{
		GameObject lighting = Placeholder.Object("Lighting", typeof(CubeLightManager));
		CubeLightManager clm = Placeholder.Get<CubeLightManager>(lighting);
		clm.debug = Maps("Debug", 1);
		clm.dawn = Maps("Dawn", 1);
		clm.sunshine = Maps("Sunshine", 1);
		GameObject dawnRig = new GameObject("Dawn lights"), sunRig = new GameObject("Sun lights");
		Light dawn = AddLight(dawnRig, new Color(0.6f, 0.4f, 0.3f), new Vector3(0, -1, 1));
		AddLight(sunRig, new Color(0.3f, 0.3f, 0.3f), new Vector3(0, -1, 1));
		AddLight(sunRig, Color.white, new Vector3(1, -1, 0));
		GameObject shadow = Placeholder.Object("Shadow camera", typeof(Camera));
		GameObject bakerObject = Placeholder.Object("Baker", typeof(Camera), typeof(CubeLightRenderer));
		CubeLightRenderer baker = Placeholder.Get<CubeLightRenderer>(bakerObject);
		// Setting 0 bakes with the dawn rig and setting 1 with the sun rig. Their exposures, 0.8
		// and 1.4, end up in the manager's dawn and sunshine sets.
		baker.settings = new CubeLightRenderer.LightSettings[] {
			new CubeLightRenderer.LightSettings { lights = dawnRig, ambient = Color.gray, hdrExposure = 0.8f, hdrBoost = 2 },
			new CubeLightRenderer.LightSettings { lights = sunRig, ambient = Color.white, hdrExposure = 1.4f, hdrBoost = 3 } };
		baker.shadowCamera = shadow.camera;
		baker.lightmapRender = new Material("Shader \"Lightmap\" {}");
		baker.lightmapRect0 = new Rect(-100, -100, 100, 100);
		baker.lightmapRect1 = new Rect(0, 0, 100, 100);
		baker.lightmapRect2 = new Rect(-100, 0, 100, 100);
		baker.sourceTex0 = baker.sourceTex1 = baker.sourceTex2 = Placeholder.Texture("Ground");
		Placeholder.Activate(lighting, shadow, bakerObject);
		Run(0.1f);
		// Kept to check that baking restores the camera's mask, along with its target texture and
		// viewport rect.
		int mask = bakerObject.camera.cullingMask;

		baker.GrabAll();
		Assert.Equal(0.8f, clm.dawn.hdrExposure);
		Assert.Equal(1.4f, clm.sunshine.hdrExposure);
		Assert.Same(clm.sunshine.lightMap1, clm.lightMaps[1]);
		// After baking, the dawn light is left on, one unit back along its own direction. Both sun
		// lights are off and moved to (1000, 0, 0).
		Assert.True(dawn.enabled);
		Near(-dawn.transform.forward, dawn.transform.position);
		foreach (Light sun in sunRig.GetComponentsInChildren(typeof(Light)))
		{
			Assert.False(sun.enabled);
			Near(new Vector3(1000, 0, 0), sun.transform.position);
		}
		// The last lightmap baked: looked down on from 40 up, its shadows thrown one unit in x per unit of height.
		Near(new Vector3(50, 40, 50), shadow.transform.position);
		// 0.02 is that unit slope over the 50-unit half width of a 100-unit rect, 1/50, and the y
		// shear stays 0.
		Assert.Equal(0.02f, shadow.camera.projectionMatrix[0, 2], 4);
		Assert.Equal(0, shadow.camera.projectionMatrix[1, 2], 4);
		// Baking leaves the camera as it found it: the same culling mask, no target texture and a
		// full-screen rect.
		Assert.Equal(mask, bakerObject.camera.cullingMask);
		Assert.Null(bakerObject.camera.targetTexture);
		Assert.Equal(new Rect(0, 0, 1, 1), bakerObject.camera.rect);
		NoErrors();
	}

	[Fact]
	public void ABuildingBetweenTheCameraAndThePlayerFadesAndComesBack()
	{
		StartMission("The Checkpoint");
		Shader wall = NewShader("Shader \"Wall\" {}");
		Shader fade = NewShader("Shader \"Wall fade\" { Properties { _Fadeout (\"Fade\", Range(0,1)) = 1 } }");
		GameObject manager = Placeholder.Object("VisibilityManager", typeof(VisibilityManager));
		Placeholder.Get<VisibilityManager>(manager).shaders = new Shader[] { wall };
		Placeholder.Get<VisibilityManager>(manager).alphaShaders = new Shader[] { fade };
		GameObject buildings = new GameObject("Buildings");
		GameObject house = Placeholder.Object("House", typeof(BoxCollider), typeof(MeshRenderer));
		house.layer = 9;
		house.transform.parent = buildings.transform;
		house.transform.position = new Vector3(0, 3, -6.5f);
		((BoxCollider)house.collider).size = new Vector3(6, 2, 1);
		Material brick = new Material(wall);
		house.renderer.sharedMaterial = brick;
		Placeholder.Activate(manager, house);

		// The house sits between the camera and the player. After 0.3 s its renderer uses another
		// material on the fade shader, with _Fadeout partway down from 1.
		Run(0.3f);
		Material seeThrough = house.renderer.sharedMaterial;
		Assert.Same(fade, seeThrough.shader);
		Assert.InRange(seeThrough.GetFloat("_Fadeout"), 0.65f, 0.8f);
		Run(1);
		// The fade settles at 0.4, while the original brick material keeps the wall shader.
		Assert.Equal(0.4f, seeThrough.GetFloat("_Fadeout"));
		Assert.Same(brick.shader, wall);

		// Moved 15 units aside, the house no longer blocks the view. The fade rises again, and
		// after 0.8 s in all the brick material is back and the TransparencyModifier is gone.
		house.transform.position = new Vector3(15, 3, -6.5f);
		Run(0.3f);
		Assert.InRange(seeThrough.GetFloat("_Fadeout"), 0.6f, 0.75f);
		Run(0.5f);
		Assert.Same(brick, house.renderer.sharedMaterial);
		Assert.Null(house.GetComponent(typeof(TransparencyModifier)));
		NoErrors();
	}

	/// The centres of the mesh's quads, four vertices each.
	static ArrayList QuadCentres(Mesh mesh)
	{
		Vector3[] v = mesh.vertices;
		ArrayList centres = new ArrayList();
		int[] t = mesh.triangles;
		// Reads every six triangle indices as one quad whose four vertices are stored in a row
		// from the first index, and averages them. For example, corners (0,0), (0,1), (1,1) and
		// (1,0) give (0.5, 0.5).
		for (int i = 0; i < t.Length; i += 6) centres.Add((v[t[i]] + v[t[i] + 1] + v[t[i] + 2] + v[t[i] + 3]) * 0.25f);
		return centres;
	}

	static bool Has(ArrayList centres, Vector3 p)
	{
		foreach (Vector3 c in centres) if ((c - p).magnitude < 0.01f) return true;
		return false;
	}

	[Fact]
	public void BlobShadowsLayAQuadUnderEachVisibleCharacter()
	{
		StartMission("The Checkpoint");
		GameObject blobs = Placeholder.Object("Blob shadows", typeof(MeshFilter), typeof(MeshRenderer), typeof(BlobShadows));
		blobs.active = true;
		Run(0.1f);
		ArrayList characters = new ArrayList(NPCManager.get.GetNPCs());
		characters.AddRange(NPCManager.get.GetConversationAgents());
		Mesh mesh = ((MeshFilter)blobs.GetComponent(typeof(MeshFilter))).mesh;
		ArrayList centres = QuadCentres(mesh);
		// There is one quad for each NPC and conversation agent, plus one for the player, each
		// centred on its character's position.
		Assert.Equal(characters.Count + 1, centres.Count);
		foreach (NPC npc in characters) Assert.True(Has(centres, npc.actualPosition), npc.name);
		Assert.True(Has(centres, PersPlayer.get.transform.position));
		Assert.Equal(new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) }, new ArrayList(mesh.uv).GetRange(0, 4).ToArray(typeof(Vector2)));

		// A hidden player loses its quad, while the other characters keep theirs.
		PersPlayer.get.isVisible = false;
		Run(0.1f);
		centres = QuadCentres(mesh);
		Assert.Equal(characters.Count, centres.Count);
		Assert.False(Has(centres, PersPlayer.get.transform.position));
	}

	[Fact]
	public void AWireSagsBetweenItsEndsAndTreesSwayOutOfStep()
	{
		GameObject wire = Placeholder.Object("Wire", typeof(LineRenderer), typeof(LightWires));
		GameObject end = new GameObject("Far end");
		end.transform.parent = wire.transform;
		end.transform.localPosition = new Vector3(10, 0, 0);
		GameObject near = Placeholder.Object("Tree", typeof(WindyTree)), far = Placeholder.Object("Tree", typeof(WindyTree));
		far.transform.position = new Vector3(Mathf.PI, 0, 0);
		foreach (GameObject tree in new GameObject[] { near, far })
		{
			WindyTree wt = Placeholder.Get<WindyTree>(tree);
			wt.windDirection = new Vector3(1, 0, 0);
			wt.windAmount = new Vector4(1, 0, 0, 0);
			wt.windFrequency = new Vector4(1, 1, 1, 0);
		}
		Placeholder.Activate(wire, near, far);
		// The run lasts 2π s. The two trees differ only in the far one's x of π, so any difference
		// in sway comes from position.
		Run(2 * Mathf.PI);

		Vector3[] points = CameraTests.Field<Vector3[]>(wire.GetComponent(typeof(LineRenderer)), "m_Positions");
		// The wire is drawn as 10 points, from its own origin to the child end at (10, 0, 0).
		Assert.Equal(10, points.Length);
		Near(Vector3.zero, points[0], 0.001f);
		Near(new Vector3(10, 0, 0), points[9], 0.001f);
		Assert.InRange(-points[4].y, 0.49f, 1);
		// Points are evenly spaced at 10·i/9 in x (point 4 at 4.44), and the sag is
		// mirror-symmetric: point i has the height of point 9 − i.
		for (int i = 0; i < 10; i++) Near(new Vector3(10 * i / 9f, points[9 - i].y, 0), points[i], 0.001f);

		float nearSway = Placeholder.Get<WindyTree>(near).slowWind, farSway = Placeholder.Get<WindyTree>(far).slowWind;
		Assert.InRange(nearSway, 0.5f, 1);
		// At the same moment the near tree's slow wind is in the upper half of [0, 1] and the far
		// tree's is in the lower half, so their sway is out of step.
		Assert.InRange(farSway, 0, 0.5f);
	}

	static ParticleEmitter Emitter(GameObject parent, float min, float max)
	{
		GameObject go = new GameObject("Particles");
		go.transform.parent = parent.transform;
		ParticleEmitter e = (ParticleEmitter)go.AddComponent(typeof(ParticleEmitter));
		e.minEmission = min;
		e.maxEmission = max;
		// Emission is off, so these emitters produce particles only through the Kaboom.
		e.emit = false;
		return e;
	}

	[Fact]
	public void AKaboomEmitsItsParticlesAndThrowsShrapnelUpwards()
	{
		GameObject shrapnel = Placeholder.Object("Shrapnel", typeof(Rigidbody));
		((Rigidbody)shrapnel.GetComponent(typeof(Rigidbody))).useGravity = false;
		Placeholder.Prefab("Effects/Shrapnel", shrapnel);
		GameObject go = Placeholder.Object("Kaboom", typeof(Kaboom));
		Kaboom kaboom = Placeholder.Get<Kaboom>(go);
		kaboom.p1 = Emitter(go, 10, 20); kaboom.p2 = Emitter(go, 5, 5); kaboom.p3 = Emitter(go, 8, 8);
		kaboom.p4 = Emitter(go, 3, 6); kaboom.p5 = Emitter(go, 50, 50);
		kaboom.flameShrapnel = (Rigidbody)shrapnel.GetComponent(typeof(Rigidbody));
		go.transform.position = new Vector3(2, 1, 2);
		go.active = true;
		Run(0.2f);

		// The first four emitters each hold a count within their own range (10–20, 5, 8 and 3–6),
		// while the fifth is left emitting.
		Assert.InRange(kaboom.p1.particleCount, 10, 20);
		Assert.Equal(5, kaboom.p2.particleCount);
		Assert.Equal(8, kaboom.p3.particleCount);
		Assert.InRange(kaboom.p4.particleCount, 3, 6);
		Assert.True(kaboom.p5.emit);
		Object[] pieces = Object.FindObjectsOfType(typeof(Rigidbody));
		// Five bodies exist after the blast, each moving up at 1 to 3 units per second and
		// sideways at under 2.
		Assert.Equal(5, pieces.Length);
		foreach (Rigidbody piece in pieces)
		{
			Assert.InRange(piece.velocity.y, 1, 3);
			Assert.InRange(new Vector2(piece.velocity.x, piece.velocity.z).magnitude, 0, 2);
		}
		go.active = false;
		Assert.False(kaboom.p5.emit);
	}

	[Fact]
	public void AnExplosionTestPushesTheBodiesOfExplosionObjectsAfterTwoSeconds()
	{
		GameObject crate = Placeholder.Object("Crate", typeof(ExplosionObject));
		GameObject plank = Placeholder.Object("Plank", typeof(Rigidbody)), ball = Placeholder.Object("Ball", typeof(Rigidbody));
		plank.transform.parent = crate.transform;
		plank.transform.position = new Vector3(3, 0, 0);
		ball.transform.position = new Vector3(-3, 0, 0);
		Rigidbody plankBody = (Rigidbody)plank.GetComponent(typeof(Rigidbody)), ballBody = (Rigidbody)ball.GetComponent(typeof(Rigidbody));
		plankBody.isKinematic = true;
		plankBody.useGravity = ballBody.useGravity = false;
		GameObject test = Placeholder.Object("Explosion test", typeof(ExplosionTest));
		Placeholder.Get<ExplosionTest>(test).wakeLatentRigidBodies = true;
		Placeholder.Activate(crate, plank, ball, test);
		// At 1.9 s the crate's plank is still kinematic. By 2.1 s it is woken and pushed along (3,
		// 2, 0) normalised, faster than 1 unit per second.
		Run(1.9f);
		Assert.True(plankBody.isKinematic);

		Run(0.2f);
		Assert.False(plankBody.isKinematic);
		Near(new Vector3(3, 2, 0).normalized, plankBody.velocity.normalized, 0.001f);
		Assert.True(plankBody.velocity.magnitude > 1);
		// The ball is not under an ExplosionObject, so it gets no push.
		Assert.Equal(Vector3.zero, ballBody.velocity);
	}

	[Fact]
	public void TheMeshShredderSplitsAMeshIntoItsTriangles()
	{
		Mesh mesh = new Mesh();
		Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0) };
		mesh.vertices = corners;
		mesh.SetTriangles(new int[] { 0, 1, 2 }, 0);
		mesh.SetTriangles(new int[] { 0, 2, 3 }, 1);
		GameObject go = Placeholder.Object("Shredder", typeof(MeshShredder));
		MeshShredder shredder = Placeholder.Get<MeshShredder>(go);
		shredder.mesh = mesh;
		go.active = true;

		shredder.ShredMesh();
		ArrayList pieces = CameraTests.Field<ArrayList>(shredder, "metaTriangles");
		Assert.Equal(2, pieces.Count);
		MetaTriangle second = (MetaTriangle)pieces[1];
		// Each triangle keeps its submesh index as its material number, along with its corner
		// positions, and the source mesh is left with no vertices.
		Assert.Equal(1, second.materialNumber);
		Assert.Equal(new Vector3[] { corners[0], corners[2], corners[3] }, new Vector3[] { second.v1, second.v2, second.v3 });
		Assert.Empty(mesh.vertices);
	}

	[Fact]
	public void CameraShakeIsASmoothOffsetBoundedAroundZero()
	{
		Vector3 sum = Vector3.zero;
		int n = 20000;
		for (int i = 0; i < n; i++)
		{
			// Samples are taken at 0.01 steps over 200 units of the second argument. After
			// subtracting 0.35 on each axis, every sample lies within 1 of zero and the mean lies
			// within 0.05.
			Vector3 v = SmoothRandom.GetVector3(0.15f, i * 0.01f) - new Vector3(0.35f, 0.35f, 0.35f);
			Assert.True(v.magnitude < 1, v.ToString());
			sum += v;
		}
		Assert.True((sum / n).magnitude < 0.05f, (sum / n).ToString());

		// With the second argument fixed, the value moves by under 0.01 between calls 0.05 s of
		// game time apart.
		Vector3 last = SmoothRandom.GetVector3(0.15f, 0);
		for (int frame = 0; frame < 200; frame++)
		{
			Run(0.05f);
			Vector3 v = SmoothRandom.GetVector3(0.15f, 0);
			Assert.True((v - last).magnitude < 0.01f);
			last = v;
		}
	}
}
