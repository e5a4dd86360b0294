UID=nu55aa
