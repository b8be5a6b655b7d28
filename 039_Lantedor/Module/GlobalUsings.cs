// The access-control unit the first commit's 039 files name from the entity namespace is the one entity interface
// declared beside 037's and 038's callers: the name points 039's callers at that one type.
global using IBOAccessControlUnit = Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.IBOAccessControlUnit;
