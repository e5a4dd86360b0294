cv
