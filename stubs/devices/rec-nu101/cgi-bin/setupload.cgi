setupload
