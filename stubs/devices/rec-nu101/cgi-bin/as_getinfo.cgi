as_getinfo
