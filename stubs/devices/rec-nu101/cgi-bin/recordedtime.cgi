recordedtime
