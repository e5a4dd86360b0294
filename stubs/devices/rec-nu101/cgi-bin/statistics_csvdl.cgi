statistics_csvdl
