logout
