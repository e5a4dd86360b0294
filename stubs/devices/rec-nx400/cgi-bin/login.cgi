UID=ab12cd
