// The first commit names 056's PTZ coordinate type at the top of Lantedor.StreamManagement, where 056 declares
// it nested in PtzCoordinates: the name points 054's callers at that one type.
global using PtzCoordinatesType = Lantedor.StreamManagement.PtzCoordinates.PtzCoordinatesType;
