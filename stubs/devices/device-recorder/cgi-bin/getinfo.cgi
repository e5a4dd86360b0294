name=WJ-NX400
ver=4.05
mac=00:00:5E:00:53:02
serial=XB0000002
