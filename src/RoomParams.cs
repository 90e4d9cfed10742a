/// <summary>
/// The barrier names are also made by Enum.Parse from "barrier" + id.
/// </summary>
public enum RoomParams
{
	master,
	levelState,
	stateEndTime,
	currentWave,
	totalZombies,
	spawnedZombies,
	deadZombies,
	targetZombies,
	healthpackZombie,
	winsRed,
	winsBlue,
	barrier1,
	barrier2,
	barrier3,
	barrier4,
	deadZombiesTotal
}
