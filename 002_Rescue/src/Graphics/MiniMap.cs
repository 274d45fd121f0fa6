/*
 * Draws a 2D overview of one building floor in a fixed screen panel. It draws a floor image, then
 * one icon per object on that floor, then highlight icons for the selected object and the squad.
 * World X and Z are scaled into panel pixels by calculateMapPosition, with sizes passed through
 * the GraphicsManager resize helpers. World Y picks the floor. The floor shown is kept in
 * currentfloor and set by the two change methods; updatemap is the entry point that draws the
 * panel and calls drawmapobject for each object.
 */
using System;
using System.Collections.Generic;
using Irrlicht;
using Irrlicht.GUI;
using Irrlicht.Core;
using Irrlicht.Video;
using Rescue.Engine;

namespace Rescue.Graphics
{
    class MiniMap
    {
        GraphicsManager manager;
        IVideoDriver video;
        IGUIEnvironment gui;

        String selectedsquad = @"..\..\media\minimap\mapselectedsquad.jpg";
        String selectedobject = @"..\..\media\minimap\mapselectedobje.jpg";
        String policeman = @"..\..\media\minimap\mappoliceman.jpg";
        String fireman = @"..\..\media\minimap\mapfireman.jpg";
        String bomberman = @"..\..\media\minimap\mapbomberman.jpg";
        String doors = @"..\..\media\minimap\mapdoor.jpg";
        String fires = @"..\..\media\minimap\mapfire.jpg";
        String civils = @"..\..\media\minimap\mapcivil.jpg";
        String bombs = @"..\..\media\minimap\mapbomb.jpg";

        String objectpath = @"..\..\media\minimap\mapobject.jpg";
        String firstfloor = @"..\..\media\minimap\firstfloor.jpg";
        String secondfloor = @"..\..\media\minimap\secondfloor.jpg";
        /// <summary>
        /// Floor image drawn by updatemap. It starts on the first floor and is changed only by
        /// changetoFirstFloor and changetoSecondFloor.
        /// </summary>
        String currentfloor = @"..\..\media\minimap\firstfloor.jpg";

        ITexture floor;
        ITexture mapobject;

        List<CustomObject> objects;

        public MiniMap(GraphicsManager newmanager, IGUIEnvironment newgui, IVideoDriver v)
        {
            manager = newmanager;
            video = v;
            gui = newgui;
            // Loaded here as the generic icon; drawmapobject and updatemap assign it again before
            // each draw.
            mapobject = video.GetTexture(objectpath); 
        }

        public void changetoFirstFloor()
        {
            currentfloor = firstfloor;
        }
        public void changetoSecondFloor()
        {
            currentfloor = secondfloor;
        }

        /// <summary>
        /// Linear map from world X and Z to panel pixels. X = -45 lands on the panel's left edge,
        /// WResized(920), and each 428 world units span WResized(300). Z = 178 lands on the top
        /// edge, HResized(80), and Z = -107 reaches HResized(280). Dividing by -285 places larger Z
        /// higher in the panel. The result is truncated to int.
        /// </summary>
        public Position2D calculateMapPosition(Vector orposition)
        {
            Position2D newPosition = new Position2D();
            newPosition.X = (int)((orposition.X + 45) / 428 * manager.WResized(300) + manager.WResized(920));
            newPosition.Y = (int)((orposition.Z - 178) / (-285) * manager.HResized(200) + manager.HResized(80));
            return newPosition;
        }

        public void drawmapobject(CustomObject obje, CustomObject selobje, CustomObject.ObjectTypes squad)
        {
            // Only objects on the floor being shown are drawn: Y below 20 for the first floor, Y
            // above 20 for the second.
            if ((currentfloor == firstfloor && obje.Position.Y < 20) || (currentfloor == secondfloor && obje.Position.Y > 20))
            {
                // An object is skipped unless X is strictly between -45 and 373 and Z is strictly
                // between -110 and 167.
                if (!(obje.Position.X >= 373 || obje.Position.Z <= -110 || obje.Position.X <= -45 || obje.Position.Z >= 167))
                {
                    Position2D pos = calculateMapPosition(obje.Position);
                    if (obje.ObjectType == squad)
                        mapobject = video.GetTexture(selectedsquad);
                    else if (selobje != null && obje.ID == selobje.ID)
                        mapobject = video.GetTexture(selectedobject); 
                    // The icon is picked by object type, and any type not listed gets the generic
                    // object icon. The selected and squad markers are drawn again by updatemap
                    // after all objects.
                    switch (obje.ObjectType)
                    {
                        case CustomObject.ObjectTypes.PoliceLeader:
                            mapobject = video.GetTexture(policeman);
                            break;
                        case CustomObject.ObjectTypes.FirefighterLeader:
                            mapobject = video.GetTexture(fireman);
                            break;
                        case CustomObject.ObjectTypes.BombermanLeader:
                            mapobject = video.GetTexture(bomberman);
                            break;
                        case CustomObject.ObjectTypes.Fire:
                            mapobject = video.GetTexture(fires);
                            break;
                        case CustomObject.ObjectTypes.Bomb:
                            mapobject = video.GetTexture(bombs);
                            break;
                        case CustomObject.ObjectTypes.Civilian:
                            mapobject = video.GetTexture(civils);
                            break;
                        case CustomObject.ObjectTypes.Door:
                            mapobject = video.GetTexture(doors);
                            break;
                        default:
                            mapobject = video.GetTexture(objectpath);
                            break;
                    }
                    video.Draw2DImage(mapobject, pos);
                }
            }
            DrawCorners();
        }
        private void DrawCorners()
        {
        }
        public void updatemap(List<CustomObject> mapobjects, CustomObject selobje, CustomObject.ObjectTypes squad)
        {
            CustomObject tempsquad = null;
            // Looked up again on every call, so a floor change shows on the next update.
            floor = video.GetTexture(currentfloor);
            // The whole 300x200 source area of the floor texture, in the texture's own pixels, is
            // drawn at the panel origin, with a white colour and no alpha.
            video.Draw2DImage(floor, new Position2D(manager.WResized(920), manager.HResized(80)), new Rect(0, 0, 300, 200), new Color(255, 255, 255, 255), false);
            // Objects are drawn in list order, so a later icon covers an earlier one at the same
            // spot. The last object whose type equals squad is kept for the highlight below.
            for (int i = 0; i < mapobjects.Count;i++ )
            {
                if (mapobjects[i].ObjectType == squad)
                    tempsquad = mapobjects[i];
                drawmapobject(mapobjects[i], selobje, squad);
            }
            // Drawn after the loop, so the selected marker lies above every object icon. It uses
            // the same floor and window checks as drawmapobject.
            if (selobje != null)
                if ((currentfloor == firstfloor && selobje.Position.Y < 20) || (currentfloor == secondfloor && selobje.Position.Y > 20))
                {
                    if (!(selobje.Position.X >= 373 || selobje.Position.Z <= -110 || selobje.Position.X <= -45 || selobje.Position.Z >= 167))
                    {
                        Position2D pos = calculateMapPosition(selobje.Position);
                        mapobject = video.GetTexture(selectedobject);
                        video.Draw2DImage(mapobject, pos);
                    }
                }
            // The squad marker is drawn last, above even the selected marker. If no object has the
            // squad type, it is not drawn.
            if (tempsquad != null)
                if ((currentfloor == firstfloor && tempsquad.Position.Y < 20) || (currentfloor == secondfloor && tempsquad.Position.Y > 20))
                {
                    if (!(tempsquad.Position.X >= 373 || tempsquad.Position.Z <= -110 || tempsquad.Position.X <= -45 || tempsquad.Position.Z >= 167))
                    {
                        Position2D pos = calculateMapPosition(tempsquad.Position);
                        mapobject = video.GetTexture(selectedsquad);
                        video.Draw2DImage(mapobject, pos);
                    }
                }
        }
    }   
}
