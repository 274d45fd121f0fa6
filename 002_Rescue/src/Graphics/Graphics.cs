/*
 * Holds the fixed scene-node ID ranges for game objects and draws fires as Irrlicht particle
 * systems. A Fire keeps an area level and a density level, each handled for values 1 to 3.
 * RefreshFire rebuilds the particle node from these levels whenever either one changes, while a
 * level of 0 calls Extinguish instead. The step methods move a level by one and go through the
 * same ChangeSize and ChangeDensity path.
 */
using System;
using System.Collections.Generic;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.GUI;
using Irrlicht.Scene;
using Irrlicht.Video;
using Rescue.Engine;
using Rescue.Engine.Items;
using Rescue.Engine.Characters;
using Rescue.Engine.Map;


namespace Rescue.Graphics
{
	/**
	This class encapsulates the constants that store collada ID's used in the game.
	
	The syntax is Variable by which the object is referenced, variable's starting and ending ids.
	*/
	public class MapIDs
	{
		/* General section */
		public static int AltKatID=500;
		public static int UstKatID=501;
		public static int CatiID=502;
		public static int ZeminID=503;

		/* NPC sections */
		public static int OfficerMinID=600;
		/// <summary>
		/// Each Min/Max pair bounds one ID range, and the ranges shown do not overlap; for example,
		/// bombs use 2000 to 2050 and explosions follow at 2051 to 2099.
		/// </summary>
		public static int OfficerMaxID=650;
		public static int PoliceLeaderID=651;
		public static int FiremanLeaderID=652;
		public static int BombermanLeaderID=653;
		public static int PoliceSquadID=654;
		public static int FireSquadID=655;
		public static int BomberSquadID=656;

        public static int WaypointMinID = 1000;
        public static int WaypointMaxID = 1999;


        /* Bomb stuff */
		public static int BombMinID= 2000;
		public static int BombMaxID= 2050;
		public static int ExplosionMinID= 2051;
		public static int ExplosionMaxID= 2099;

		/* Door section */
		public static int DoorMinID= 2100;
		public static int DoorMaxID= 2150;

		public static int DoorOpenerMinID= 2151;
		public static int DoorOpenerMaxID= 2200;

		public static int FireMinID= 2500;
		public static int FireMaxID= 2600;


		public static int NpcMinID= 2620;
		public static int NpcMaxID= 2680;

		public static int BoxMinID= 3000;
		public static int BoxMaxID= 3100;

		public static int DogID= 3200;
		}


	class Fire
		{
			public Irrlicht.Core.Vector3D center;
			private int areaLevel, densityLevel;

			/// <summary>
			/// Set true on construction. Once Extinguish clears it, RefreshFire returns at once, so
			/// later size or density changes no longer rebuild the particles.
			/// </summary>
			public bool active = false;

			public int ID = 0;

			
			private Irrlicht.Scene.ISceneManager scene;
			private Irrlicht.Video.IVideoDriver video;
			GameGraphics game;

            private String path = "..\\..\\";

		
			public Irrlicht.Scene.IParticleSystemSceneNode ps = null;


			public Fire(int id, Irrlicht.Core.Vector3D point, int areaLevel, int densityLevel, float rotation, GameGraphics g)
			{
                this.areaLevel = areaLevel;
                this.densityLevel = densityLevel;
				center = point;
				scene = g.scene;
				video = g.video;
				ID = id;
				game = g;
				active = true;

				RefreshFire();
			}

			private void RefreshFire()
			{
				if (!active) return;

                if (ps != null)
                {
                    // The old node is removed before rebuilding so that only one particle system
                    // exists per fire. After an invalid level, ps stays null.
                    ps.Remove();
                    ps = null;
                }

				int areaMultiplier;
				// Example: area level 2 gives a 12 by 12 emitter box. Any level outside 1 to 3
				// returns here after the old node has already been removed, leaving no visible
				// fire.
				switch (this.areaLevel)
				{
					case 1:
						areaMultiplier = 6;
						break;
					case 2:
						areaMultiplier = 12;
						break;
					case 3:
						areaMultiplier = 30;
						break;
					default:
						return;
				}

				float densityCoeff;
				switch (this.densityLevel)
				{
					case 1:
						densityCoeff = 0.1f;
						break;
					case 2:
						densityCoeff = 0.5f;
						break;
					case 3:
						densityCoeff = 2f;
						break;
					default:
						return;
				}

                // The node is offset by half the area in X and Z so the box emitter, which spans 0
                // to areaMultiplier, sits centred on the fire; with area 3 the offset is -15. Y is
                // lowered by 2.
                ps = scene.AddParticleSystemSceneNode(false, null, ID,  center + new Irrlicht.Core.Vector3D(-areaMultiplier / 2, -2, -areaMultiplier / 2),
									new Vector3D(), new Vector3D(1, 1, 1));

				ps.Rotation=new Vector3D(0,0,0);
	
				ps.ParticleSize = new Irrlicht.Core.Dimension2Df(10.0f, 5.0f);
				ps.SetMaterialType(MaterialType.TRANSPARENT_VERTEX_ALPHA);

				// Emit rate scales with both levels: area 2 with density 2 (coefficient 0.5) gives
				// 130 to 200 particles, and area 3 with density 3 (coefficient 2) gives 780 to
				// 1200.
				IParticleEmitter em = ps.CreateBoxEmitter(
						new Irrlicht.Core.Box3D(0, 0, 0, areaMultiplier, 3, areaMultiplier), // emitter size
						new Irrlicht.Core.Vector3D(0.015f, 0.01f, 0.0f),   // initial direction
						(uint)(areaLevel * densityCoeff * 130), (uint)(densityCoeff * areaLevel * 200),           // emit rate
						new Color(0, 255, 100, 25),       // darkest color
						new Color(0, 255, 250, 250),       // brightest color
						300, 800, 0);                   // min and max age, angle
				ps.SetEmitter(em);

				IParticleAffector paf = ps.CreateFadeOutParticleAffector(new Color(), 1000);
				ps.AddAffector(paf);

				ps.SetMaterialFlag(MaterialFlag.LIGHTING, false);
                ps.SetMaterialTexture(0, video.GetTexture(path + "media\\pictures\\particle.bmp"));

                ps.SetMaterialType(MaterialType.TRANSPARENT_VERTEX_ALPHA);
				

				active = true;
			}

			public void ChangeSize(int size)
			{
				areaLevel = size;
				// Zero extinguishes the fire. Any other value rebuilds, so 4 or a negative level
				// removes the node without clearing active.
				if (areaLevel == 0)
					Extinguish();
				else
					RefreshFire();
			}


			public void ChangeDensity(int dens)
			{

				densityLevel = dens;
				if (densityLevel == 0)
					Extinguish();
				else
					RefreshFire();
			}

			public void Extinguish()
			{
				active = false;
				if (ps == null) return;
				// The node is kept and moved to a fixed position rather than removed, so ps stays
				// non-null after extinguishing.
				ps.Position = new Irrlicht.Core.Vector3D(-12345,-12345,-12345);
			}

			internal void IncreaseDensity()
			{
				this.ChangeDensity(this.densityLevel + 1);
			}

			internal void DecreaseDensity()
			{
				// Stepping down from density 1 reaches 0 and extinguishes the fire; stepping up
				// from 3 reaches 4, which RefreshFire rejects.
				this.ChangeDensity(this.densityLevel - 1);
			}

			internal void IncreaseSize()
			{
				this.ChangeSize(this.areaLevel + 1);
			}

			internal void DecreaseSize()
			{
				this.ChangeSize(this.areaLevel - 1);
			}
		}
}
