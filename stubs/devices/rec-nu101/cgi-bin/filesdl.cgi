filesdl
