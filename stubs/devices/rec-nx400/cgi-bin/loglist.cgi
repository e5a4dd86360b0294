<html>2024/01/01 00:00:00 Login admin</html>
