/*
 * Registers five sprite images with the particle manager and then initializes it. The integer
 * constants 0 to 4 follow the same order as the registration calls, and emitters such as the
 * character callbacks pass them as ImageIndex.
 */
using MelbeFen;
using MelbeFen.Graphics;
using MelbeFen.Graphics.Particle;
using static MelbeFen.Math;
using UnityEngine;

class Particle
{
    //=========================================================
    // 定数
    //=========================================================
    public const int Type_Circle = 0;
    public const int Type_Fluid = 1;
    public const int Type_Grad = 2;
    public const int Type_Ring = 3;
    public const int Type_Light = 4;

    public static void Initialize()
    {
        // Every image is registered before ParticleMgr.Initialize runs at the end. Moving a call
        // changes which Type_ constant shares its position in this order.
        ParticleMgr.registImageInfo(new ParticleMgr.ImageInfo("Circle.spr", 1, new Vector2(16, 16)));
        ParticleMgr.registImageInfo(new ParticleMgr.ImageInfo("Fluid.spr", 1, new Vector2(67, 62)));
        ParticleMgr.registImageInfo(new ParticleMgr.ImageInfo("Grad.spr", 1, new Vector2(67, 62)));
        ParticleMgr.registImageInfo(new ParticleMgr.ImageInfo("Ring.spr", 1, new Vector2(100, 100)));
        ParticleMgr.registImageInfo(new ParticleMgr.ImageInfo("Light.spr", 1, new Vector2(48, 48)));
        ParticleMgr.Initialize();
    }
}
