/*
 * Spawns one persistent pickup prop from a blueprint and keeps the blueprint for later queries.
 * The constructor requests the model, polls until it loads or about a second passes, then places
 * the pickup at a random blueprint location with that location's angle as yaw. When the blueprint
 * asks for it, the pickup gets a route blip. The prop is then flagged as a mission entity. clear()
 * undoes the blip and hands the prop back to the engine.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;

namespace JavelinV
{
    class MissionPickup
    {
        private MissionPickupBlueprint _blueprint;
        private Prop _pickup;
        public Prop pickup
        {
            get
            {
                return _pickup;
            }
        }
        public MissionPickup(MissionPickupBlueprint blueprint)
        {
            this._blueprint = blueprint;

            Model pickupModel = new Model(blueprint.modelHash);

            pickupModel.Request();

            // Waits about a second, 100 polls of 10 ms, for the model to stream in.
            int loadTime = 100;
            while (!pickupModel.IsLoaded && loadTime > 0)
            {
                JavelinV.debugUINotify("Loading model: " + blueprint.modelHash);
                Script.Wait(10);
                loadTime--;
            }
            JavelinV.debugUINotify("Model loaded.");
            // Next(0, Count) excludes its upper bound, so every location can be chosen; with an
            // empty list the index 0 throws.
            MissionEntityLocation location = blueprint.locations[JavelinV.randomInstance.Next(0, blueprint.locations.Count)];
            _pickup = World.CreateAmbientPickup(PickupType.CustomScript, location.location, pickupModel);
            _pickup.IsPersistent = true;
            // Only yaw is set, so the prop stays upright whatever angle the location gives.
            _pickup.Rotation = new Vector3(0, 0, location.angle);
            JavelinV.debugUINotify("Pickup created.");
            if (blueprint.isMarkedOnMap==true)
            {
                _pickup.AddBlip();
                // Required pickups show yellow and optional ones blue.
                _pickup.CurrentBlip.Color = blueprint.isRequired ? BlipColor.Yellow : BlipColor.Blue;
                _pickup.CurrentBlip.ShowRoute = true;
            }
            // mark pickup as mission entity
            Function.Call(Hash.SET_ENTITY_AS_MISSION_ENTITY, _pickup);

        }
        public bool isRequired
        {
            get
            {
                return _blueprint.isRequired;
            }
        }

        /// <summary>
        /// A blip exists only when the blueprint set isMarkedOnMap, since the constructor adds none
        /// otherwise.
        /// </summary>
        public void clear()
        {
            _pickup.CurrentBlip.Remove();
            _pickup.MarkAsNoLongerNeeded();
        }

    }
}
