// Sample standing in for the license file of an installed GeoAnalytics extension (not a real licence).
var license = 'SAMPLE-SERIAL-0000:1700000000000';
