/*
 * Spawns one persistent vehicle from a blueprint. The constructor picks a random model, waits up
 * to about a second for it to load, then places the vehicle at a random location with its angle as
 * heading. It adds a route blip when the blueprint says so. MissionTarget finds the vehicle
 * through id when seating its driver, and clear() releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;


namespace JavelinV
{
    class MissionVehicle
    {
        private MissionVehicleBlueprint _blueprint;
        private Vehicle _vehicle;
        public Vehicle vehicle
        {
            get {
                return _vehicle;
            }
        }

        public MissionVehicle(MissionVehicleBlueprint blueprint)
        {
            this._blueprint = blueprint;
            long modelHash = blueprint.modelHashes[JavelinV.randomInstance.Next(0, blueprint.modelHashes.Count)];
            Model vehicleModel = new Model((VehicleHash)modelHash);
            vehicleModel.Request();
            // Waits about a second, 100 polls of 10 ms, for the model to stream in.
            int loadTime = 100;
            while (!vehicleModel.IsLoaded && loadTime > 0)
            {
                JavelinV.debugUINotify("Loading model: " + modelHash);
                Script.Wait(10);
                loadTime--;
            }
            JavelinV.debugUINotify("Model loaded.");

            MissionEntityLocation location = blueprint.locations[JavelinV.randomInstance.Next(0, blueprint.locations.Count)];
            // The angle goes in as the spawn heading and is then set again as the yaw of Rotation.
            _vehicle = World.CreateVehicle(vehicleModel, location.location, location.angle);
            // The model request is dropped once the vehicle exists.
            vehicleModel.MarkAsNoLongerNeeded();
			_vehicle.IsPersistent = true;
			_vehicle.Rotation = new Vector3(0, 0, location.angle);
            if (blueprint.isMarkedOnMap == true)
            {
                _vehicle.AddBlip();
                // Required vehicles show red, optional ones yellow.
                _vehicle.CurrentBlip.Color = blueprint.isRequired ? BlipColor.Red : BlipColor.Yellow;
				_vehicle.CurrentBlip.ShowRoute = true;
            }
			Function.Call((Hash)0x387EAD7EE42F6685, location.location.X, location.location.Y, 600.00f);
			JavelinV.debugUINotify("Vehicle created.");
        }

        public bool isRequired
        {
            get
            {
                return _blueprint.isRequired;
            }
        }

        public string id
        {
            get
            {
                return _blueprint.id;
            }
        }


        /// <summary>
        /// Persistence is switched off before release so the engine may remove the vehicle. A blip
        /// exists only when the vehicle was created with isMarkedOnMap.
        /// </summary>
        public void clear()
        {
			_vehicle.CurrentBlip.Remove();
			_vehicle.IsPersistent = false;
			_vehicle.MarkAsNoLongerNeeded();
        }
    }
}
